// Stand-in for the platform API and its OAuth2 token issuer, which cannot be had here. It keeps in
// memory what it is sent, per organization, and serves it back. Start it with
// --urls http://127.0.0.1:PORT --data <starting data JSON file>.
using System.Text.Json.Nodes;
using PlatformApi;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var store = new Store(JsonNode.Parse(File.ReadAllText(app.Configuration["data"] ?? throw new ArgumentException("--data <file> is required")))!.AsObject());
var tokens = new TokenIssuer();

app.MapPost("/oauth/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var (id, secret) = TokenIssuer.Credentials(request, form);
    if (form["grant_type"] != "client_credentials") return Results.BadRequest(new { error = "unsupported_grant_type" });
    if (!store.IsClient(id, secret)) return Results.Json(new { error = "invalid_client" }, statusCode: 401);
    return Results.Json(new { access_token = tokens.Issue(id!, form["audience"]), token_type = "Bearer", expires_in = 3600 });
});

app.Use(async (context, next) =>
{
    if (context.Request.Path.StartsWithSegments("/api") && !tokens.IsValid(context.Request.Headers.Authorization.ToString()))
        context.Response.StatusCode = 401;
    else
        await next();
});

app.MapGet("/api/static/ping", () => "pong");
app.MapGet("/api/featureflags", (HttpRequest r) => Store.Page(store.FeatureFlags, r));
app.MapGet("/api/organizations", (HttpRequest r) => Store.Page(store.Organizations, r));
app.MapGet("/api/integrationconfigurations/{scope}", (string scope, HttpRequest r) =>
    Store.Page(store.Configurations(r.Query["organizationNumbers"].ToString()), r));
app.MapPut("/api/integrationconfigurations", (HttpRequest r, JsonObject body) =>
    store.SaveConfiguration(r.Query["organizationNumber"].ToString(), r.Query["integration"].ToString(), body));

app.MapGet("/api/tokens/{key}", (string key) => store.Tokens.TryGetValue(key, out var token) ? Results.Json(token) : Results.NotFound());
app.MapPut("/api/tokens", (JsonObject token) => store.Tokens[token["keyword"]!.ToString()] = token);
app.MapDelete("/api/tokens/{key}", (string key) => store.Tokens.Remove(key));

app.MapGet("/api/users/findAll", (HttpRequest r) => store.Users(r.Query["authIds"].ToString()));
app.MapGet("/api/users/{authId}", (string authId) => store.User(authId) is { } user ? Results.Json(user) : Results.NotFound());
app.MapPost("/api/notifications/emit", (JsonObject notification) =>
    store.Add(notification["orgNumber"]?.ToString() ?? "", "notifications", new JsonArray(notification)));

app.MapGet("/api/invoices", (HttpRequest r) => Store.Page(store.Resource(r.Query["organizationNumbers"].ToString(), "invoices"), r));
app.MapPut("/api/invoices", (HttpRequest r, JsonObject invoice) => store.SaveInvoice(r.Query["organizationNumber"].ToString(), invoice));
app.MapPost("/api/invoices/receipts", (HttpRequest r, JsonArray receipts) =>
    store.Add(r.Query["organizationNumber"].ToString(), "invoices/receipts", receipts));
app.MapPost("/api/invoices/{iin}/invoicelogs/{translation}", (string iin, string translation, HttpRequest r, JsonArray parameters) =>
    store.Add(r.Query["organizationNumber"].ToString(), "invoicelogs",
        new JsonArray(new JsonObject { ["internalInvoiceNumber"] = iin, ["translation"] = translation, ["parameters"] = parameters.DeepClone() })));
app.MapPost("/api/attachments", async (HttpRequest r) =>
{
    var file = (await r.ReadFormAsync()).Files["file"];
    if (file is null) return Results.BadRequest();
    var attachment = new JsonObject
    {
        ["id"] = Guid.NewGuid().ToString(),
        ["name"] = file.FileName,
        ["mimeType"] = file.ContentType,
        ["size"] = file.Length,
        ["internalInvoiceNumber"] = r.Query["internalInvoiceNumber"].ToString(),
    };
    store.Add(r.Query["organizationNumber"].ToString(), "attachments", new JsonArray(attachment));
    return Results.Json(attachment);
}).DisableAntiforgery();

app.MapPatch("/api/projects/projectmanager", (HttpRequest r, JsonArray managers) =>
    store.SetProjectManagers(r.Query["organizationNumber"].ToString(), managers));
app.MapPut("/api/{**resource}", (string resource, HttpRequest r, JsonNode body) =>
    store.Save(r.Query["organizationNumber"].ToString(), resource, body));
app.MapGet("/api/{**resource}", (string resource, HttpRequest r) =>
    Store.Page(store.Resource(r.Query["organizationNumbers"].ToString(), resource), r));

app.Run();
