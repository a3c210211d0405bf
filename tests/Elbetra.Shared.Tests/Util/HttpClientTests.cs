/*
 * Tests of the static-token and OAuth2 HTTP clients and their helpers, with every request
 * intercepted by Flurl's HttpTest, which answers queued responses in order. Item and ItemPage map
 * snake_case JSON names to properties. Jwt signs HS256 tokens with a chosen expiry and subject and
 * wraps one in an issuer-style token response. The static-token tests cover builder checks, JSON,
 * XML and file calls, paging and retries. The OAuth2 tests cover how tokens are fetched, shared
 * per identifier, replaced after a 401 and persisted in the local file cache, and also check JWT
 * claims and form bodies.
 */
using System.Net;
using Elbetra.Shared.Util.Http;
using Elbetra.Shared.Util.Http.Client.OAuth2;
using Elbetra.Shared.Util.Http.Client.OAuth2.Cache;
using Elbetra.Shared.Util.Http.Client.OAuth2.Utils;
using Elbetra.Shared.Util.Http.Client.StaticToken;
using Flurl.Http;
using Flurl.Http.Content;
using Flurl.Http.Testing;
using JWT.Algorithms;
using JWT.Builder;
using Newtonsoft.Json;

namespace Elbetra.Shared.Tests.Util;

public class Item
{
    [JsonProperty("item_name")] public string? Name { get; set; }
}

public class ItemPage
{
    [JsonProperty("last_page")] public bool Last { get; set; }
    [JsonProperty("items")] public List<Item> Items { get; set; } = [];
}

public static class Jwt
{
    /// <summary>
    /// exp is written as Unix seconds, so a past time gives a token that is already expired.
    /// </summary>
    public static string Create(DateTimeOffset exp, string subject = "sub") => JwtBuilder.Create()
        .WithAlgorithm(new HMACSHA256Algorithm())
        .WithSecret("test-secret")
        .AddClaim("exp", exp.ToUnixTimeSeconds())
        .AddClaim("sub", subject)
        .Encode();

    /// <summary>
    /// Builds the issuer's JSON answer: an access token valid for an hour plus a refresh token,
    /// e.g. Token("a") gives "refresh-a".
    /// </summary>
    public static string Token(string subject = "sub") => JsonConvert.SerializeObject(new
    {
        access_token = Create(DateTimeOffset.UtcNow.AddHours(1), subject),
        refresh_token = "refresh-" + subject,
    });
}

public class StaticTokenClientTests
{
    private static StaticTokenClient Client() =>
        StaticTokenClientBuilder.Create().WithServerUrl("https://api.test").WithToken("static").Build();

    [Fact]
    public void Builder_RefusesEmptyUrlOrToken()
    {
        // A missing server URL fails at Build, as does the empty token below.
        Assert.Throws<ArgumentException>(() => StaticTokenClientBuilder.Create().WithToken("t").Build());
        Assert.Throws<ArgumentException>(() => StaticTokenClientBuilder.Create().WithServerUrl("https://api.test").WithToken("").Build());
    }

    [Fact]
    public async Task GetJson_SendsBearerAndReadsJsonNames()
    {
        using var http = new HttpTest();
        http.RespondWith("{\"item_name\":\"pen\"}");

        var item = await Client().GetJson<Item>(UrlPath.Create("items", 1).AddParam("q", "x"));

        Assert.Equal("pen", item.Name);
        http.ShouldHaveCalled("https://api.test/items/1?q=x").WithOAuthBearerToken("static");
    }

    [Fact]
    public async Task PutJson_WritesJsonNames()
    {
        using var http = new HttpTest();
        http.RespondWith("{}");

        await Client().PutJson(UrlPath.Create("items"), new Item { Name = "pen" });

        http.ShouldHaveCalled("https://api.test/items").WithVerb(HttpMethod.Put).WithRequestBody("{\"item_name\":\"pen\"}");
    }

    [Fact]
    public async Task GetJsonFetchAll_WalksPagesUntilTheLast()
    {
        using var http = new HttpTest();
        // Two queued pages; only the second has last_page true, which ends the walk.
        http.RespondWith("{\"last_page\":false,\"items\":[{\"item_name\":\"a\"}]}")
            .RespondWith("{\"last_page\":true,\"items\":[{\"item_name\":\"b\"}]}");

        // Paging continues while the predicate holds; pages start at 1, and size 5 goes into each
        // request as the size parameter.
        var items = await Client().GetJsonFetchAll<ItemPage, Item>(UrlPath.Create("items"), p => !p.Last,
            (request, info) => request.SetQueryParam("page", info.page).SetQueryParam("size", info.pageSize), p => p.Items, size: 5);

        Assert.Equal(["a", "b"], items.Select(i => i.Name));
        Assert.Equal(["https://api.test/items?page=1&size=5", "https://api.test/items?page=2&size=5"], http.CallLog.Select(c => c.HttpRequestMessage.RequestUri!.ToString()));
    }

    [Fact]
    public async Task Unauthorized_IsRetried()
    {
        using var http = new HttpTest();
        // The first call gets 401 and the retry gets the queued "ok", so exactly two calls are
        // made.
        http.RespondWith("no", 401).RespondWith("ok");

        Assert.Equal("ok", await Client().GetText(UrlPath.Create("ping")));
        http.ShouldHaveMadeACall().Times(2);
    }

    [Fact]
    public async Task ServiceUnavailable_IsRetriedThenSucceeds()
    {
        using var http = new HttpTest();
        http.RespondWith("down", 503).RespondWith("ok");

        Assert.Equal("ok", await Client().GetText(UrlPath.Create("ping")));
        http.ShouldHaveMadeACall().Times(2);
    }

    [Fact]
    public async Task PostFile_SendsAMultipartFile()
    {
        using var http = new HttpTest();
        http.RespondWith("{\"item_name\":\"saved\"}");

        var saved = await Client().PostFile<Item>(UrlPath.Create("files"), "file", new MemoryStream([1, 2, 3]), "a.bin", "application/octet-stream");

        Assert.Equal("saved", saved.Name);
        // Flurl keeps the captured multipart content, so its single file part can be inspected.
        var content = Assert.IsType<CapturedMultipartContent>(http.CallLog.Single().HttpRequestMessage.Content);
        var part = Assert.Single(content.Parts);
        Assert.Equal("a.bin", part.Headers.ContentDisposition!.FileName);
        Assert.Equal([1, 2, 3], await part.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task GetXml_AndGetJsonList_ParseTheBody()
    {
        using var http = new HttpTest();
        // The XML call gets the first queued response and the list call the second.
        http.RespondWith("<root><a>1</a></root>").RespondWith("[{\"id\":1},{\"id\":2}]");

        var xml = await Client().GetXml(UrlPath.Create("xml"));
        var list = await Client().GetJsonList(UrlPath.Create("list"));

        Assert.Equal("1", xml.Root!.Element("a")!.Value);
        Assert.Equal(2, list.Count);
        Assert.Equal(2, (int)((dynamic)list[1]).id);
    }

    [Fact]
    public async Task GetFile_TakesNameAndTypeFromHeaders()
    {
        using var http = new HttpTest();
        // Flurl turns underscores in these anonymous property names into hyphens, giving
        // Content-Disposition and Content-Type.
        http.RespondWith("data", headers: new { Content_Disposition = "attachment; filename=\"report.pdf\"", Content_Type = "application/pdf" });

        var (file, name, type) = await Client().GetFile(UrlPath.Create("file"));

        Assert.Equal("data", await new StreamReader(file).ReadToEndAsync());
        Assert.Equal("report.pdf", name);
        Assert.Equal("application/pdf", type);
    }

    [Fact]
    public async Task HttpUtil_GetFile_ReadsStreamAndName()
    {
        using var http = new HttpTest();
        // The 500 is retried; the slash in the returned filename comes back replaced, "a/b.txt"
        // becoming "a_b.txt".
        http.RespondWith("x", 500).RespondWith("content", headers: new { Content_Disposition = "attachment; filename=\"a/b.txt\"" });

        var (file, name) = await HttpUtil.GetFile("https://files.test/f");

        Assert.Equal("content", await new StreamReader(file).ReadToEndAsync());
        Assert.Equal("a_b.txt", name);
    }
}

public class OAuth2ClientTests
{
    /// <summary>
    /// Every test passes a new GUID identifier, so tokens cached by other tests are never reused.
    /// </summary>
    private static OAuth2ClientBuilder Builder(string identifier) => OAuth2ClientBuilder.Create()
        .WithServerUrl("https://api.test")
        .WithIssuerUrl("https://issuer.test/token")
        .WithClientId("id")
        .WithClientSecret("secret")
        .WithAudience("aud")
        .WithGrantType(GrantType.ClientCredentials)
        .WithIdentifier(identifier);

    [Fact]
    public async Task Token_IsFetchedWithBasicAuth_AndCachedForTheIdentifier()
    {
        using var http = new HttpTest();
        http.ForCallsTo("https://issuer.test/token").RespondWith(Jwt.Token("a"));
        http.ForCallsTo("https://api.test/*").RespondWith("ok");
        var identifier = Guid.NewGuid().ToString();
        var refreshed = new List<string>();

        var client = Builder(identifier).WithDefaultHeaders(new() { ["X-Tenant"] = "default" })
            .WithOnTokensRefreshedAsync(d => { refreshed.Add(d.Identifier); return Task.CompletedTask; }).Build();
        // The per-call header overrides the default X-Tenant value for this request only.
        await client.GetText(UrlPath.Create("ping"), new() { ["X-Tenant"] = "mine" });
        // A second client with the same identifier reuses the cached token, so the issuer is
        // called once and the refresh callback fires once.
        await Builder(identifier).Build().GetText(UrlPath.Create("ping"));

        http.ShouldHaveCalled("https://issuer.test/token").WithBasicAuth("id", "secret")
            .WithRequestBody("*grant_type=client_credentials*").WithRequestBody("*audience=aud*").Times(1);
        http.ShouldHaveCalled("https://api.test/ping").WithHeader("Authorization", "Bearer ey*").Times(2);
        http.ShouldHaveCalled("https://api.test/ping").WithHeader("X-Tenant", "mine").Times(1);
        Assert.Equal([identifier], refreshed);
    }

    [Fact]
    public async Task Token_IsFetchedWithCredentialsInTheBody()
    {
        using var http = new HttpTest();
        http.ForCallsTo("https://issuer.test/token").RespondWith(Jwt.Token());
        http.ForCallsTo("https://api.test/*").RespondWith("ok");

        await Builder(Guid.NewGuid().ToString()).WithClientAuthentication(ClientAuthentication.ClientCredentialsBody).Build().GetText(UrlPath.Create("ping"));

        // With body authentication the credentials go in the form body and no Authorization header
        // is sent.
        http.ShouldHaveCalled("https://issuer.test/token").WithoutHeader("Authorization").WithRequestBody("*client_id=id*").WithRequestBody("*client_secret=secret*");
    }

    [Fact]
    public async Task Token_IsFetchedAgainAfterUnauthorized()
    {
        using var http = new HttpTest();
        http.ForCallsTo("https://issuer.test/token").RespondWith(Jwt.Token("old")).RespondWith(Jwt.Token("new"));
        // The API's first 401 makes the client fetch the second token, "new", and retry once.
        http.ForCallsTo("https://api.test/*").RespondWith("expired", 401).RespondWith("ok");

        Assert.Equal("ok", await Builder(Guid.NewGuid().ToString()).Build().GetText(UrlPath.Create("ping")));

        var apiCalls = http.CallLog.Where(c => c.Request.Url.Host == "api.test").ToList();
        Assert.NotEqual(apiCalls[0].Request.Headers.FirstOrDefault("Authorization"), apiCalls[1].Request.Headers.FirstOrDefault("Authorization"));
        // The subject claim of the retried request's bearer token proves the new token was used.
        Assert.Equal("new", JwtUtil.GetClaim<string>(apiCalls[1].Request.Headers.FirstOrDefault("Authorization").Replace("Bearer ", ""), "sub"));
    }

    [Fact]
    public async Task Token_IsSavedToAndReadFromTheLocalFileCache()
    {
        using var http = new HttpTest();
        http.ForCallsTo("https://issuer.test/token").RespondWith(Jwt.Token());
        http.ForCallsTo("https://api.test/*").RespondWith("ok");
        var identifier = Guid.NewGuid().ToString();

        var first = Builder(identifier).WithPersistantCache(new OAuth2LocalFileCache()).Build();
        await first.GetText(UrlPath.Create("ping"));
        // Clears the client's own token cache, so the next client can only avoid the issuer by
        // reading the file cache.
        first.RemoveTokenCache();
        // An identifier never saved gives null.
        Assert.Null(await new OAuth2LocalFileCache().GetFromCache(Guid.NewGuid().ToString()));

        await Builder(identifier).WithPersistantCache(new OAuth2LocalFileCache()).Build().GetText(UrlPath.Create("ping"));

        http.ShouldHaveCalled("https://issuer.test/token").Times(1);
        Assert.NotNull((await new OAuth2LocalFileCache().GetFromCache(identifier))!.AccessToken);
    }

    [Fact]
    public void JwtUtil_ChecksExpiryAndReadsClaims()
    {
        Assert.True(JwtUtil.IsValid(Jwt.Create(DateTimeOffset.UtcNow.AddHours(1))));
        Assert.False(JwtUtil.IsValid(Jwt.Create(DateTimeOffset.UtcNow.AddMinutes(-1))));
        // An empty string counts as invalid rather than throwing.
        Assert.False(JwtUtil.IsValid(""));
        Assert.Equal("me", JwtUtil.GetClaim<string>(Jwt.Create(DateTimeOffset.UtcNow, "me"), "sub"));
        // A null token throws the base Exception type.
        Assert.Throws<Exception>(() => JwtUtil.GetClaim<string>(null, "sub"));
    }

    [Fact]
    public void OAuth2Util_BuildsFormBodies()
    {
        // Values are URL-encoded with lowercase escapes, and fields keep their order: grant_type,
        // code, redirect_uri.
        Assert.Equal("grant_type=authorization_code&code=c&redirect_uri=https%3a%2f%2fapp%2fcb",
            OAuth2Util.GetTokenExchangeBody(GrantType.AuthorizationCode, "c", "https://app/cb"));
        Assert.Equal("token_type_hint=refresh_token&token=t", OAuth2Util.GetTokenRevokeBody(TokenType.RefreshToken, "t"));
    }
}
