// Part of the platform API stand-in: the in-memory data, per organization, with the platform's
// paging and its "field:value AND field<:value" queries.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace PlatformApi;

public class Store
{
    private readonly JsonObject client;
    private readonly List<JsonObject> configurations;
    private readonly List<JsonObject> users;
    private readonly Dictionary<string, List<JsonObject>> resources = [];
    private int invoiceNumber;

    public List<JsonObject> FeatureFlags { get; }
    public List<JsonObject> Organizations { get; }
    public Dictionary<string, JsonObject> Tokens { get; } = [];

    public Store(JsonObject data)
    {
        client = data["client"]!.AsObject();
        FeatureFlags = Objects(data["featureFlags"]);
        Organizations = Objects(data["organizations"]);
        configurations = Objects(data["integrationConfigurations"]);
        users = Objects(data["users"]);
        foreach (var (org, byResource) in data["resources"]?.AsObject() ?? [])
        foreach (var (resource, items) in byResource!.AsObject())
            Add(org, resource, items!.AsArray());
    }

    private static List<JsonObject> Objects(JsonNode? array) => array?.AsArray().Select(n => n!.DeepClone().AsObject()).ToList() ?? [];

    public bool IsClient(string? id, string? secret) => id == client["id"]?.ToString() && secret == client["secret"]?.ToString();

    private static string? AuthId(JsonObject user) => user["userDetails"]?["authId"]?.ToString();

    public JsonObject? User(string authId) => users.Find(u => AuthId(u) == authId);

    /// <summary>
    /// The auth ids come comma-joined, as UrlPath.AddParam writes a set.
    /// </summary>
    public JsonArray Users(string authIds)
    {
        var ids = authIds.Split(',');
        return new([.. users.Where(u => ids.Contains(AuthId(u))).Select(u => u.DeepClone())]);
    }

    private static string OrgNumber(JsonObject config) => config["organization"]?["orgNumber"]?.ToString() ?? "";

    public List<JsonObject> Configurations(string organizationNumbers)
    {
        lock (this)
        {
            var orgs = organizationNumbers.Split(',', StringSplitOptions.RemoveEmptyEntries);
            return configurations
                .Where(c => orgs.Length == 0 || orgs.Contains(OrgNumber(c)))
                .Select(c =>
                {
                    var expanded = c.DeepClone().AsObject();
                    var org = Organizations.Find(o => o["orgNumber"]?.ToString() == OrgNumber(c));
                    if (org is not null) expanded["organization"] = org.DeepClone();
                    return expanded;
                })
                .ToList();
        }
    }

    /// <summary>
    /// Fields the body carries replace the stored ones; the others, such as active, are kept.
    /// </summary>
    public JsonObject SaveConfiguration(string organizationNumber, string integration, JsonObject config)
    {
        lock (this)
        {
            var stored = configurations.Find(c => OrgNumber(c) == organizationNumber && c["integration"]?.ToString() == integration);
            if (stored is null) configurations.Add(stored = new JsonObject());
            foreach (var (name, value) in config) stored[name] = value?.DeepClone();
            return stored;
        }
    }

    private List<JsonObject> Items(string organizationNumber, string resource) =>
        resources.TryGetValue($"{organizationNumber}/{resource}", out var found) ? found : resources[$"{organizationNumber}/{resource}"] = [];

    public List<JsonObject> Resource(string organizationNumbers, string resource)
    {
        lock (this)
            return organizationNumbers.Split(',')
                .SelectMany(org => resources.GetValueOrDefault($"{org}/{resource}") ?? [])
                .Select(o => o.DeepClone().AsObject())
                .ToList();
    }

    public JsonArray Add(string organizationNumber, string resource, JsonArray items)
    {
        lock (this)
        {
            Items(organizationNumber, resource).AddRange(items.Select(i => i!.DeepClone().AsObject()));
            return items;
        }
    }

    /// <summary>
    /// Upserts each object by externalId (or registerExternalId for rule headers).
    /// </summary>
    public JsonNode Save(string organizationNumber, string resource, JsonNode body)
    {
        lock (this)
        {
            foreach (var item in body is JsonArray array ? array.Select(i => i!.AsObject()) : [body.AsObject()])
            {
                var key = (item["externalId"] ?? item["registerExternalId"])?.ToString();
                var list = Items(organizationNumber, resource);
                list.RemoveAll(o => key is not null && (o["externalId"] ?? o["registerExternalId"])?.ToString() == key);
                list.Add(item.DeepClone().AsObject());
            }
            return body;
        }
    }

    public JsonObject SaveInvoice(string organizationNumber, JsonObject invoice)
    {
        lock (this)
        {
            var existing = Items(organizationNumber, "invoices").Find(i => i["externalId"]?.ToString() == invoice["externalId"]?.ToString());
            invoice["id"] ??= existing?["id"]?.DeepClone() ?? Guid.NewGuid().ToString();
            invoice["internalInvoiceNumber"] ??= existing?["internalInvoiceNumber"]?.DeepClone() ?? $"IIN-{++invoiceNumber}";
            Save(organizationNumber, "invoices", invoice);
            return invoice;
        }
    }

    public JsonArray SetProjectManagers(string organizationNumber, JsonArray managers)
    {
        lock (this)
        {
            foreach (var manager in managers)
            foreach (var project in Items(organizationNumber, "projects"))
            {
                if (project["externalId"]?.ToString() == manager?["externalId"]?.ToString() || project["code"]?.ToString() == manager?["projectCode"]?.ToString())
                    project["projectManagerEmail"] = manager?["userEmail"]?.DeepClone();
            }
            return managers;
        }
    }

    public static JsonObject Page(List<JsonObject> items, HttpRequest request)
    {
        var query = request.Query["query"].ToString();
        var matching = items.Where(i => Matches(i, query)).ToList();
        var size = int.TryParse(request.Query["size"], out var s) ? s : 100;
        var page = int.TryParse(request.Query["page"], out var p) ? p : 1;
        var content = matching.Skip((page - 1) * size).Take(size).ToList();
        var totalPages = (int)Math.Ceiling(matching.Count / (double)size);
        return new JsonObject
        {
            ["pageNumber"] = page,
            ["pageSize"] = size,
            ["totalPages"] = totalPages,
            ["numberOfElements"] = content.Count,
            ["totalElements"] = matching.Count,
            ["lastPage"] = page >= totalPages,
            ["content"] = new JsonArray([.. content.Select(c => c.DeepClone())]),
        };
    }

    private static bool Matches(JsonObject item, string query)
    {
        foreach (var term in query.Split(" AND ", StringSplitOptions.RemoveEmptyEntries))
        {
            var match = Regex.Match(term.Trim(), "^([\\w.]+)(<:|>:|:)(.*)$");
            if (!match.Success) continue;
            var value = match.Groups[3].Value.Trim('\'');
            var field = match.Groups[1].Value.Split('.').Aggregate((JsonNode?)item, (node, name) => node?[name])?.ToString();
            var matches = match.Groups[2].Value switch
            {
                ":" => string.Equals(field, value, StringComparison.OrdinalIgnoreCase),
                var op => field is null || !DateTimeOffset.TryParse(field, out var date) || !DateTimeOffset.TryParse(value, out var bound)
                          || (op == "<:" ? date <= bound : date >= bound),
            };
            if (!matches) return false;
        }
        return true;
    }
}
