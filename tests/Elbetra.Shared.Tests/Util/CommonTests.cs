/*
 * Tests of the shared utilities: AES encryption, JSON conversion, enum parsing, configuration
 * lookups, URL paths, list popping, Excel reading, file operations and strongly typed enum
 * registration. Colour and Paint give the JSON and enum tests their EnumMember texts, fallback
 * converter and nullable wrapper. MarkedRegistry's static field initialiser sets LoadProbe.Loaded,
 * so a test can see whether AddStronglyTypedEnums ran the static initialiser of classes carrying
 * the attribute.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using ClosedXML.Excel;
using Elbetra.Shared.Util.Attributes.StronglyTypedEnum;
using Elbetra.Shared.Util.Common;
using Elbetra.Shared.Util.Config;
using Elbetra.Shared.Util.Converters;
using Elbetra.Shared.Util.Encryption;
using Elbetra.Shared.Util.Extensions;
using Elbetra.Shared.Util.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace Elbetra.Shared.Tests.Util;

/// <summary>
/// The EnumMember values are the JSON texts, so DarkRed travels as "DARK_RED".
/// </summary>
public enum Colour
{
    [EnumMember(Value = "UNKNOWN")] Unknown,
    [EnumMember(Value = "DARK_RED")] DarkRed,
}

public class Paint
{
    /// <summary>
    /// The converter's argument is the fallback: any text that matches no member, such as "PURPLE",
    /// reads as Unknown.
    /// </summary>
    [JsonProperty("colour")]
    [JsonConverter(typeof(SafeEnumConverter), Colour.Unknown)]
    public Colour Colour { get; set; }

    /// <summary>
    /// This property has no fallback converter; the test expects an unknown text such as "PINK" to
    /// read as null.
    /// </summary>
    [JsonProperty("shade")] public Colour? Shade { get; set; }

    /// <summary>
    /// A null wrapper is omitted, while a wrapper holding null is written as an explicit null, so
    /// absent and explicit null stay distinct.
    /// </summary>
    [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(NullableWrapperConverter<string>))]
    public NullableWrapper<string>? Name { get; set; }
}

public static class LoadProbe
{
    /// <summary>
    /// Static and process-wide, so the registration test relies on nothing touching MarkedRegistry
    /// before it runs.
    /// </summary>
    public static bool Loaded;
}

[StronglyTypedEnum]
public class MarkedRegistry
{
    /// <summary>
    /// The field exists for its initialiser, whose assignment expression sets the probe the first
    /// time the class is initialised.
    /// </summary>
    private static readonly bool Registered = LoadProbe.Loaded = true;
}

public class CommonTests
{
    [Fact]
    public void AesEncryptor_RoundTrips_AndRefusesAnotherKey()
    {
        var secret = AesEncryptor.Encrypt("key-one", "hello");

        Assert.NotEqual("hello", secret);
        Assert.Equal("hello", AesEncryptor.Decrypt("key-one", secret));
        // ThrowsAny also accepts subclasses of CryptographicException that a wrong-key decrypt may
        // raise.
        Assert.ThrowsAny<CryptographicException>(() => AesEncryptor.Decrypt("key-two", secret));
    }

    [Fact]
    public void JsonUtil_ReadsUnknownEnumAsFallback_AndTellsExplicitNullFromAbsent()
    {
        var paint = JsonUtil.Deserialize<Paint>("{\"colour\":\"PURPLE\",\"shade\":\"PINK\"}");
        Assert.Equal(Colour.Unknown, paint.Colour);
        Assert.Null(paint.Shade);
        Assert.Equal(Colour.DarkRed, JsonUtil.Deserialize<Paint>("{\"colour\":\"DARK_RED\"}").Colour);

        Assert.DoesNotContain("name", JsonUtil.Serialize(new Paint()));
        Assert.Contains("\"name\":null", JsonUtil.Serialize(new Paint { Name = new NullableWrapper<string>(null) }));
        Assert.Contains("\"name\":\"x\"", JsonUtil.Serialize(new Paint { Name = new NullableWrapper<string>("x") }));
        Assert.Equal("x", JsonUtil.Deserialize<Paint>("{\"name\":\"x\"}").Name!.Value);
        Assert.Null(JsonUtil.Deserialize<Paint>("{}").Name);
    }

    [Fact]
    public void EnumConverters_ReadNamesAndEnumMemberTexts()
    {
        var converter = new EnumTypeConverter<Colour>();
        // The type converter ignores case for both the member name and the EnumMember text.
        Assert.Equal(Colour.DarkRed, converter.ConvertFrom(null, null, "darkred"));
        Assert.Equal(Colour.DarkRed, converter.ConvertFrom(null, null, "dark_red"));
        Assert.Equal(Colour.DarkRed, EnumUtil.ParseEnum<Colour>("DarkRed"));
        Assert.Equal(Colour.DarkRed, EnumUtil.ParseEnum<Colour>("DARK_RED"));
        // ParseEnum accepts the exact name or EnumMember text, and lowercase "dark_red" throws.
        Assert.Throws<InvalidOperationException>(() => EnumUtil.ParseEnum<Colour>("dark_red"));
    }

    [Fact]
    public void ConfigurationExtensions_ReadKeysAndLists()
    {
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Environment"] = "Development",
            ["QUARTZ:0"] = "a",
            ["QUARTZ:1"] = "b",
            ["KEY_VAULT_URL"] = "x,y",
        }).Build();

        // A missing key throws the base Exception type, which Assert.Throws matches exactly.
        Assert.Throws<Exception>(() => config.GetConf(AppConfig.EncryptionKey));
        // The indexed children QUARTZ:0 and QUARTZ:1 become a list, while a single comma-separated
        // value is split.
        Assert.Equal(["a", "b"], config.GetConfList(AppConfig.Quartz));
        Assert.Equal(["x", "y"], config.GetConfList(AppConfig.KeyVaultUrl));
        Assert.True(config.IsDevelopment());
    }

    [Fact]
    public void UrlPath_GeneratesSegmentsParamsAndExpands()
    {
        // Segments join with slashes, collections join with commas, the false AddParamIf adds
        // nothing and Expand becomes an expand parameter.
        var path = UrlPath.Create("api", 1).AddPath("items").AddParam("ids", new object[] { 1, 2 }).AddParam("nums", new List<int> { 3, 4 })
            .AddParamIf(false, "no", "x").Expand("a", "b");

        Assert.Equal("api/1/items?ids=1,2&nums=3,4&expand=a,b", path.GenerateUrlPath());
        Assert.True(path.TryGetQueryValue("ids", out var ids));
        Assert.Equal("1,2", ids);
    }

    [Fact]
    public void Pop_RemovesAndReturnsOnlyAMatch()
    {
        var list = new List<int> { 0, 5, 7 };

        // Removes and returns the first match, 7; with no match left, the second call returns
        // default(int), 0, and removes nothing.
        Assert.Equal(7, list.Pop(i => i > 5));
        Assert.Equal(0, list.Pop(i => i > 5));
        Assert.Equal([0, 5], list);
    }

    [Fact]
    public void ExcelWorkspace_ReadsRowsByHeader()
    {
        var stream = new MemoryStream();
        using (var workbook = new XLWorkbook())
        {
            var sheet = workbook.AddWorksheet("Data");
            sheet.Cell(1, 1).Value = "Name";
            sheet.Cell(1, 2).Value = "Amount";
            sheet.Cell(2, 1).Value = "Pen";
            sheet.Cell(2, 2).Value = 3;
            // Row 3 leaves Amount empty, so its dictionary has no Amount key at all.
            sheet.Cell(3, 1).Value = "Ink";
            workbook.SaveAs(stream);
        }
        stream.Position = 0;

        using var excel = new ExcelWorkspace(stream);
        var rows = excel.SetWorksheet("Data").SetHeaderRow(1).ParseSheet();

        Assert.Equal(2, rows.Count);
        // The numeric cell 3 is read back as the string "3".
        Assert.Equal("3", rows[0]["Amount"]);
        Assert.Equal("Ink", rows[1]["Name"]);
        Assert.False(rows[1].ContainsKey("Amount"));
    }

    [Fact]
    public void FileUtil_CopiesMovesZipsAndDeletes()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        var source = Directory.CreateDirectory(Path.Combine(root, "src")).FullName;
        Directory.CreateDirectory(Path.Combine(source, "keep"));
        Directory.CreateDirectory(Path.Combine(source, "skip"));
        File.WriteAllText(Path.Combine(source, "a.txt"), "a");
        File.WriteAllText(Path.Combine(source, "keep", "b.txt"), "b");
        File.WriteAllText(Path.Combine(source, "skip", "d.txt"), "d");

        var copy = Path.Combine(root, "copy");
        // The filter gets directory paths; one ending in skip is left out with all its contents.
        FileUtil.Copy(source, copy, dir => !dir.EndsWith("skip"));
        Assert.True(File.Exists(Path.Combine(copy, "keep", "b.txt")));
        Assert.False(Directory.Exists(Path.Combine(copy, "skip")));

        var zip = FileUtil.Zip(copy, Path.Combine(root, "zips"), "c.zip");
        Assert.True(File.Exists(zip));
        var filtered = FileUtil.Zip(source, Path.Combine(root, "zips"), "f.zip", dir => Path.GetFileName(dir) != "skip");
        using (var archive = System.IO.Compression.ZipFile.OpenRead(filtered))
            Assert.Equal(["a.txt", "keep/b.txt"], archive.Entries.Select(e => e.FullName).Order());

        var target = Directory.CreateDirectory(Path.Combine(root, "target")).FullName;
        File.WriteAllText(Path.Combine(target, "a.txt"), "old");
        // Only directories ending in keep pass the filter, so skip stays in the source; top-level
        // a.txt moves and replaces the old copy.
        FileUtil.MoveAndOverwrite(source, target, dir => dir.EndsWith("keep"));
        Assert.Equal("a", File.ReadAllText(Path.Combine(target, "a.txt")));
        Assert.True(Directory.Exists(Path.Combine(target, "keep")));
        Assert.True(Directory.Exists(Path.Combine(source, "skip")));

        FileUtil.DeleteFiles(target, file => file.Name == "a.txt");
        Assert.False(File.Exists(Path.Combine(target, "a.txt")));
        FileUtil.DeleteDirectory(root);
        Assert.False(Directory.Exists(root));
        // Deleting a directory that no longer exists still counts as success.
        Assert.True(FileUtil.TryDeleteDirectory(root));
    }

    [Fact]
    public void AddStronglyTypedEnums_RunsTheStaticInitialiserOfMarkedClasses()
    {
        Assert.False(LoadProbe.Loaded);
        new ServiceCollection().AddStronglyTypedEnums();
        Assert.True(LoadProbe.Loaded);
    }
}
