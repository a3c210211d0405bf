/*
 * Pins down three things: the static integration catalogue, how a small accounting-rule factory
 * subclass groups entities into rules, and how TryGetProperty treats null values on three
 * deserialized DTO types. RuleFactory supplies the hooks its base class calls while building
 * rules: one turns a setting string into an AccountingRelation, and two name a register after its
 * type. Each test builds its own inputs and checks only through assertions, so the tests share no
 * state.
 */
using Elbetra.Shared.Integrations;
using Elbetra.Shared.Integrations.Integrations.ERP;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DefaultAccountingDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;
using Elbetra.Shared.Integrations.Integrations.Other.InvoiceHistory;
using Newtonsoft.Json;

namespace Elbetra.Shared.Tests.Integrations;

public class RuleFactory : AccountingRuleFactory<Supplier, RuleFactory>
{
    /// <summary>
    /// Parsing ignores case, so the upper-case prefixes used in the rule test map to their enum
    /// members. A setting that doesn't parse yields Unknown instead of throwing. The value argument
    /// is never consulted.
    /// </summary>
    protected override AccountingRelation GetRelation(string setting, string? value) =>
        Enum.TryParse<AccountingRelation>(setting, true, out var relation) ? relation : AccountingRelation.Unknown;

    protected override string RegisterName(RegistryMatch registryMatch) => $"{registryMatch.RegisterType}";
    /// <summary>
    /// Differs from RegisterName only by upper-casing. For example, a register type that prints as
    /// Supplier gives "SUPPLIER".
    /// </summary>
    protected override string RegisterId(RegistryMatch registryMatch) => $"{registryMatch.RegisterType}".ToUpper();
}

public class CatalogueTests
{
    /// <summary>
    /// Find accepts the enum value and also string keys in other casings ("VISMA_NET",
    /// "vismaadminabacus"). The platform's own entry is not findable and throws
    /// NotSupportedException. All() is expected to start with EAccounting and end with
    /// InvoiceHistoryImport.
    /// </summary>
    [Fact]
    public void Catalogue_FindsEntriesAndResolvesHandlersBySimpleName()
    {
        Assert.Same(Integration.EAccounting, Integration.Find(IntegrationName.Eaccounting));
        Assert.Same(Integration.VismaNet, Integration.Find("VISMA_NET"));
        Assert.Same(Integration.VismaAdminAbacus, Integration.Find("vismaadminabacus"));
        Assert.Throws<NotSupportedException>(() => Integration.Find(IntegrationName.Elbetra));
        Assert.Equal(Integration.EAccounting, Integration.All()[0]);
        Assert.Equal(Integration.InvoiceHistoryImport, Integration.All()[^1]);

        // These lookups are expected to land on the classes in Handlers.cs, so renaming those test
        // classes breaks them. RillionOne shares InvoiceHistoryIntegration, and Winassist has no
        // handler type.
        Assert.Equal(typeof(EAccountingIntegration), Integration.EAccounting.GetIntegrationType());
        Assert.Equal(typeof(EAccountingApi), Integration.EAccounting.GetApiType());
        Assert.Equal(typeof(InvoiceHistoryIntegration), Integration.RillionOne.GetIntegrationType());
        Assert.Equal(typeof(InvoiceHistoryApiAdapter), Integration.InvoiceHistoryImport.GetApiType());
        Assert.Null(Integration.Winassist.GetIntegrationType());
        Assert.Equal(IntegrationType.Contract, Integration.Severa.IntegrationType);

        // Part lookup is stricter than Integration.Find: the upper-case key matches, but the
        // lower-case one throws.
        Assert.Same(IntegrationPart.ProjectData, IntegrationPart.Find("PROJECT_DATA"));
        Assert.Equal(115, IntegrationPart.ProjectData.Interval);
        Assert.Throws<NotSupportedException>(() => IntegrationPart.Find("project_data"));
    }

    /// <summary>
    /// Suppliers with the same relation and account collapse into one rule. s1 and s2 both give
    /// (FORCED, 4000) and become the first rule's trigger values, s3 forms the second rule, and
    /// s4's BLOCKED with an empty account forms a third whose registry rule carries Relation
    /// Blocked. s5 yields no rule, and the expected order follows each group's first appearance.
    /// </summary>
    [Fact]
    public void RuleFactory_GroupsEntitiesIntoNamedRules()
    {
        List<Supplier> suppliers =
        [
            new() { ExternalId = "s1", Name = "FORCED:4000" },
            new() { ExternalId = "s2", Name = "FORCED:4000" },
            new() { ExternalId = "s3", Name = "FORCED:5000" },
            new() { ExternalId = "s4", Name = "BLOCKED:" },
            new() { ExternalId = "s5", Name = "NONE:" },
        ];

        var rules = new RuleFactory()
            .FromSupplier(s => s.ExternalId)
            .ToAccount(s => (s.Name!.Split(':')[0], s.Name.Split(':')[1]))
            .CreateAccountingRules(suppliers);

        Assert.Equal(["Supplier Forcing Account 4000", "Supplier Forcing Account 5000", "Supplier Blocking Account"], rules.Select(r => r.Name));
        Assert.Equal("SUPPLIER_Forced_ACCOUNT_4000", rules[0].ExternalId);
        Assert.Equal(["s1", "s2"], ((IEnumerable<string>)rules[0].TriggerMatches.Single().Value!).ToList());
        Assert.Equal(AccountingRelation.Blocked, rules[2].RegistryRules.Single().Relation);
        // Without FromSupplier, creating rules throws ArgumentException.
        Assert.Throws<ArgumentException>(() => new RuleFactory().ToAccount(s => ("FORCED", "1")).CreateAccountingRules(suppliers));
    }

    /// <summary>
    /// One JSON text feeds three DTO types, so each must read a "properties" bag. A key whose JSON
    /// value is null reports false, while a string value reports true and hands the value out.
    /// </summary>
    [Fact]
    public void TryGetProperty_IsFalseForANullValue()
    {
        const string json = "{\"properties\":{\"empty\":null,\"name\":\"x\"}}";
        var supplier = JsonConvert.DeserializeObject<Supplier>(json)!;
        var invoice = JsonConvert.DeserializeObject<Invoice>(json)!;
        var config = JsonConvert.DeserializeObject<IntegrationConfiguration>(json)!;

        Assert.True(supplier.TryGetProperty("name", out string? name) && name == "x");
        Assert.False(supplier.TryGetProperty("empty", out string? _));
        Assert.False(invoice.TryGetProperty("empty", out string? _));
        Assert.False(config.TryGetProperty("empty", out string? _));
    }
}
