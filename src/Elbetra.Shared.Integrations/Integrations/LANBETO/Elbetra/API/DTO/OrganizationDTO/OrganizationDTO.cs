/*
 * Maps an organization and its general settings from JSON. Organization holds identity fields,
 * currency, VAT percentage and several ledger accounts, with GeneralSettings nested under
 * "settings". Several getters carry NotNull, which only shapes compiler nullability warnings. A
 * payload missing those fields still yields nulls at runtime. Feature checks read the nested
 * feature set through IsFeatureEnabled.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.OrganizationDTO;

public class GeneralSettings
{
    [JsonProperty("erp")]
    public string? Erp { get; set; }

    [JsonProperty("manualPaymentMethodId")]
    public string? ManualPaymentMethodId { get; set; }

    /// <summary>
    /// HashSet, so repeated features in the JSON collapse to one entry, and Contains in
    /// IsFeatureEnabled is a hash lookup.
    /// </summary>
    [JsonProperty("integrationFeatures")]
    public HashSet<IntegrationFeature> IntegrationFeatures { get; set; } = [];
}

public class Organization : ExternalEntity
{
    /// <summary>
    /// Reads are treated as non-null by the compiler even though the property type allows null.
    /// </summary>
    [JsonProperty("name")]
    public string? Name { [return: NotNull] get; set; }

    [JsonProperty("orgNumber")]
    public string? OrganizationNumber { [return: NotNull] get; set; }

    [JsonProperty("currency")]
    public CurrencyDTO.Currency? Currency { [return: NotNull] get; set; }

    [JsonProperty("country")]
    public string? Country { [return: NotNull] get; set; }

    /// <summary>
    /// Nullable decimal, so an absent rate stays null and is distinct from a rate of zero.
    /// </summary>
    [JsonProperty("vatPercentage")]
    public decimal? VatPercentage { get; set; }

    [JsonProperty("vatAccount")]
    public AccountDTO.Account? VatAccount { get; set; }

    [JsonProperty("supplierDebtAccount")]
    public AccountDTO.Account? SupplierDebtAccount { get; set; }

    [JsonProperty("roundingAccount")]
    public AccountDTO.Account? RoundingAccount { get; set; }

    /// <summary>
    /// The C# names of this and the next property drop the "supplier" prefix used in their JSON
    /// keys.
    /// </summary>
    [JsonProperty("supplierPrelDebtAccount")]
    public AccountDTO.Account? PrelDebtAccount { get; set; }

    [JsonProperty("supplierPrelCostAccount")]
    public AccountDTO.Account? PrelCostAccount { get; set; }

    [JsonProperty("settings")]
    public GeneralSettings? Settings { [return: NotNull] get; set; }

    /// <summary>
    /// True only when the feature appears in Settings.IntegrationFeatures; false when "settings" was
    /// absent.
    /// </summary>
    public bool IsFeatureEnabled(IntegrationFeature feature) => Settings?.IntegrationFeatures.Contains(feature) == true;
}
