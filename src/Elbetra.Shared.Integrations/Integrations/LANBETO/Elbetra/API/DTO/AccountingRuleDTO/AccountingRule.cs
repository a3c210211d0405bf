using System.Collections;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO.Enums;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DefaultAccountingDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO;

/// <summary>
/// The rules of one ERP register, with the external ids of all its values. With OnlyRules the
/// register header is not sent, only the rules.
/// </summary>
public class ErpRulesUpdate
{
    [JsonProperty("onlyRules")] public bool OnlyRules { get; set; }
    [JsonProperty("registerExternalId")] public string? RegisterExternalId { get; set; }
    [JsonProperty("values")] public List<string?> Values { get; set; } = [];
    [JsonProperty("rules")] public List<AccountingRule> Rules { get; set; } = [];
}

public class AccountingRule : ExternalEntity
{
    [JsonProperty("name")] public string? Name { get; set; }
    [JsonProperty("active")] public bool? Active { get; set; }
    [JsonProperty("triggerMatches")] public HashSet<RegistryMatch> TriggerMatches { get; set; } = [];
    [JsonProperty("registryRules")] public HashSet<RegistryRule> RegistryRules { get; set; } = [];
}

/// <summary>
/// Value is one value for Eq, or a list of values for Some.
/// </summary>
public class RegistryMatch
{
    [JsonProperty("operation")] public Operation? Operation { get; set; }
    [JsonProperty("value")] public dynamic? Value { get; set; }
    [JsonProperty("registerType")] public AccountingRegisterType? RegisterType { get; set; }
    [JsonProperty("registerExternalId")] public string? RegisterExternalId { get; set; }

    /// <summary>
    /// Equal when every field is, with list values compared item by item. It compares rules too,
    /// so grouping by a rule keeps the rule as the key type.
    /// </summary>
    public static RegistryMatchComparer Comparer { get; } = new();

    public class RegistryMatchComparer : IEqualityComparer<RegistryMatch>, IEqualityComparer<RegistryRule>
    {
        public bool Equals(RegistryRule? x, RegistryRule? y) => Equals(x, (RegistryMatch?)y);

        public int GetHashCode(RegistryRule obj) => GetHashCode((RegistryMatch)obj);

        public bool Equals(RegistryMatch? x, RegistryMatch? y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return x.Operation == y.Operation
                   && x.RegisterType == y.RegisterType
                   && x.RegisterExternalId == y.RegisterExternalId
                   && (x as RegistryRule)?.Relation == (y as RegistryRule)?.Relation
                   && ValueEquals((object?)x.Value, (object?)y.Value);
        }

        public int GetHashCode(RegistryMatch obj)
        {
            var hash = new HashCode();
            hash.Add(obj.Operation);
            hash.Add(obj.RegisterType);
            hash.Add(obj.RegisterExternalId);
            hash.Add((obj as RegistryRule)?.Relation);
            foreach (var item in AsList((object?)obj.Value)) hash.Add(item);
            return hash.ToHashCode();
        }

        private static bool ValueEquals(object? x, object? y) => AsList(x).SequenceEqual(AsList(y));

        private static List<object?> AsList(object? value) => value is IEnumerable list and not string
            ? list.Cast<object?>().ToList()
            : [value];
    }
}

public class RegistryRule : RegistryMatch
{
    [JsonProperty("relation")] public AccountingRelation Relation { get; set; }
}
