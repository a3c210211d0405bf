/*
 * xUnit tests of the Azure blob client and the blob-backed token cache against a local Azurite
 * emulator. The Azurite class fixture finds the emulator install by walking up from the test
 * binary directory, starts it on a free loopback port and polls until it accepts connections. It
 * then exposes a configuration holding the connection string and an encryption key. As an
 * IClassFixture it starts once for all tests in the class, and each test builds new clients from
 * that shared configuration.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Elbetra.Shared.Util.Http.Azure;
using Elbetra.Shared.Util.Http.Client.OAuth2;
using Elbetra.Shared.Util.Http.Client.OAuth2.Cache;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;

namespace Elbetra.Shared.Tests.Util;

/// <summary>
/// Runs the Azurite blob emulator, installed from tests/azurite, on a free loopback port.
/// </summary>
public sealed class Azurite : IAsyncLifetime
{
    // The emulator's documented development account.
    private const string Account = "devstoreaccount1";
    private const string Key = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
    private Process? process;

    public IConfiguration Config { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        // Walks up parent directories until one contains tests/azurite, so the tests work from any
        // output folder depth.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "tests", "azurite"))) dir = dir.Parent!;
        var bin = Path.Combine(dir.FullName, "tests", "azurite", "node_modules", ".bin", "azurite-blob");

        // Binding to port 0 makes the OS choose a free port; the listener is stopped at once so
        // the emulator can take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        // In-memory persistence means the blobs vanish when the process ends; output is redirected
        // so it stays out of the test log.
        process = Process.Start(new ProcessStartInfo(bin,
            $"--blobHost 127.0.0.1 --blobPort {port} --inMemoryPersistence --skipApiVersionCheck --disableTelemetry --silent")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;

        // Retries a TCP connect up to 100 times, 100 ms apart, and stops at the first one that
        // succeeds.
        for (var i = 0; i < 100; i++)
        {
            try
            {
                using var client = new TcpClient();
                await client.ConnectAsync(IPAddress.Loopback, port);
                break;
            }
            catch (SocketException)
            {
                await Task.Delay(100);
            }
        }

        Config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["azure-storage-connection-string"] = $"DefaultEndpointsProtocol=http;AccountName={Account};AccountKey={Key};BlobEndpoint=http://127.0.0.1:{port}/{Account};",
            ["encryption-key"] = "cache-key",
        }).Build();
    }

    /// <summary>
    /// Kill(true) ends the launched process and its descendants, not just the top process.
    /// </summary>
    public Task DisposeAsync()
    {
        process?.Kill(true);
        process?.Dispose();
        return Task.CompletedTask;
    }
}

public class AzureBlobTests(Azurite azurite) : IClassFixture<Azurite>
{
    /// <summary>
    /// Each read of this property builds a new client from the shared configuration.
    /// </summary>
    private AzureBlobClient Client => new(NullLogger<AzureBlobClient>.Instance, azurite.Config);

    private static MemoryStream Text(string text) => new(System.Text.Encoding.UTF8.GetBytes(text));

    [Fact]
    public async Task FindBlobWithExtension_ReturnsOnlyTheFoldersOwnBlobs()
    {
        var client = Client;
        await client.UploadFile(Text("a"), "files", "inv/a.pdf");
        await client.UploadFile(Text("b"), "files", "inv/b.xml");
        // Lies in a subfolder of inv, so the folder-scoped searches below must leave it out.
        await client.UploadFile(Text("c"), "files", "inv/sub/c.pdf");

        Assert.Equal("inv/a.pdf", (await client.FindFirstBlobWithExtension("files", ".pdf", "inv"))!.Name);
        Assert.Equal(["inv/a.pdf"], await client.FindBlobWithExtension("files", ".pdf", "inv").Select(b => b.Name).ToListAsync());
        // An extension with no blob gives null, not an exception.
        Assert.Null(await client.FindFirstBlobWithExtension("files", ".txt", "inv"));
    }

    [Fact]
    public async Task GenerateSasUri_GivesAReadLinkThatExpires()
    {
        var client = Client;
        await client.UploadFile(Text("shared"), "links", "doc.txt");

        using var http = new HttpClient();
        Assert.Equal("shared", await http.GetStringAsync(client.GenerateSasUri("links", "doc.txt")));

        // A one-second lifetime, then a two-second wait, must leave the link refused with 403.
        var shortLived = client.GenerateSasUri("links", "doc.txt", TimeSpan.FromSeconds(1));
        await Task.Delay(TimeSpan.FromSeconds(2));
        Assert.Equal(HttpStatusCode.Forbidden, (await http.GetAsync(shortLived)).StatusCode);
    }

    [Fact]
    public async Task GetAttachmentBlobs_FindsBlobsByNameWithoutExtension()
    {
        var client = Client;
        await client.UploadFile(Text("1"), "attachments", "org1/att-1.pdf");
        await client.UploadFile(Text("2"), "attachments", "org1/att-2.png");
        // Unlike the extension search, the attachment lookup is expected to reach this blob in the
        // subfolder.
        await client.UploadFile(Text("3"), "attachments", "org1/sub/att-3.pdf");

        var blobs = await client.GetAttachmentBlobs(["att-1", "att-3"], "org1");

        // Sorted first, because the lookup's order is not part of the check.
        Assert.Equal(["org1/att-1.pdf", "org1/sub/att-3.pdf"], blobs.Select(b => b.Name).Order());
        Assert.Empty(await client.GetAttachmentBlobs(["att-9"], "org1"));
    }

    [Fact]
    public async Task DefaultBlobCache_SavesTheTokenEncrypted()
    {
        var cache = new OAuth2DefaultBlobCache(Client, azurite.Config);
        var identifier = Guid.NewGuid().ToString();

        Assert.Null(await cache.GetFromCache(identifier));
        await cache.SaveToCache(identifier, new OAuth2Token { AccessToken = "access", RefreshToken = "refresh" });

        var token = await cache.GetFromCache(identifier);
        Assert.Equal(("access", "refresh"), (token!.AccessToken, token.RefreshToken));
        // The raw blob is read from the oauth2-cache container under the identifier, bypassing the
        // cache's decryption.
        var stored = (await Client.GetBlobContainerClient("oauth2-cache").GetBlobClient(identifier).DownloadContentAsync()).Value.Content.ToString();
        Assert.DoesNotContain("access", stored);
    }
}
