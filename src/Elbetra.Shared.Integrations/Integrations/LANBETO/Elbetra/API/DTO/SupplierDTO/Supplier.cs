/*
 * Describes a supplier as JSON: identity and payment numbers, nested references to VAT code,
 * project, address, contact, currency, terms and accounts, plus bank accounts and ERP tags.
 * Free-form extra fields live in Properties, and TryGetProperty reads them back as a chosen type.
 */
using System.Diagnostics.CodeAnalysis;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DimensionDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.VatCodeDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;
using Elbetra.Shared.Util.Common;
using Elbetra.Shared.Util.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;

public class Supplier : ExternalEntity
{
    [JsonProperty("number")] public string? Number { get; set; }
    [JsonProperty("name")] public string? Name { get; set; }
    [JsonProperty("orgNumber")] public string? OrganizationNumber { get; set; }
    [JsonProperty("vatRegistrationNumber")] public string? VatRegistrationNumber { get; set; }
    [JsonProperty("bankgiro")] public string? Bankgiro { get; set; }
    [JsonProperty("plusgiro")] public string? Plusgiro { get; set; }
    [JsonProperty("incomingId")] public string? IncomingId { get; set; }
    /// <summary>
    /// With NullValueHandling.Ignore, a null wrapper leaves "active" out of the JSON; when a
    /// wrapper is set, NullableWrapperConverter decides what is written.
    /// </summary>
    [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)][JsonConverter(typeof(NullableWrapperConverter<bool>))] public NullableWrapper<bool>? Active { get; set; }
    [JsonProperty("blockPayment")] public bool? BlockPayment { get; set; }
    [JsonProperty("note")] public string? Note { get; set; }
    [JsonProperty("vatCode")] public VatCode? VatCode { get; set; }
    [JsonProperty("project")] public Project? Project { get; set; }
    [JsonProperty("address")] public Address? Address { get; set; }
    [JsonProperty("contact")] public Contact? Contact { get; set; }
    [JsonProperty("currency")] public CurrencyDTO.Currency? Currency { get; set; }
    [JsonProperty("paymentTerms")] public PaymentTermsDTO.PaymentTerms? PaymentTerms { get; set; }
    /// <summary>
    /// Same wrapper handling as Active: a null CostAccount is omitted, and a set wrapper goes
    /// through the converter. DebtAccount below works the same way.
    /// </summary>
    [JsonProperty("costAccount", NullValueHandling = NullValueHandling.Ignore)][JsonConverter(typeof(NullableWrapperConverter<Account>))] public NullableWrapper<Account>? CostAccount { get; set; }
    [JsonProperty("debtAccount", NullValueHandling = NullValueHandling.Ignore)][JsonConverter(typeof(NullableWrapperConverter<Account>))] public NullableWrapper<Account>? DebtAccount { get; set; }
    [JsonProperty("prelCostAccount")] public Account? PrelCostAccount { get; set; }
    [JsonProperty("prelDebtAccount")] public Account? PrelDebtAccount { get; set; }
    [JsonProperty("bankAccounts")] public List<SupplierBankAccount>? SupplierBankAccounts { get; set; }
    [JsonProperty("erpTags")] public List<TagDTO.Tag>? ErpTags { get; set; }
    
    /// <summary>
    /// Returns false when the key is missing, its value is null or it cannot be converted to T.
    /// </summary>
    public bool TryGetProperty<T>(string key, [NotNullWhen(true)] out T value)
    {
        // The lookup result is kept so the final check can tell a missing key from one that is
        // present.
        var tryGetValue = Properties.TryGetValue(key, out var optionValue);
        
        try
        {
            if (tryGetValue && optionValue != null)
            {
                // Json.NET stores objects and arrays in an object-typed dictionary as JToken, so
                // these are converted. Primitives arrive as CLR values and are cast directly. For
                // example, JSON {"limit": 5} is stored as a boxed long: TryGetProperty<long>
                // succeeds, but TryGetProperty<int> fails the unboxing cast and returns false
                // through the catch.
                value = (optionValue is JToken jToken) ? jToken.ToObject<T>() : (T)optionValue;
            }
            else
            {
                value = default;
            }
        }
        catch (Exception)
        {
            value = default;

            return false;
        }
        
        // A missing key returns false even when T's default value is not null, such as 0 for int.
        return tryGetValue && value != null;
    }

    /// <summary>
    /// Getter-only, so Json.NET fills this existing dictionary while reading instead of replacing
    /// it.
    /// </summary>
    [JsonProperty("properties")]
    public Dictionary<string, object?> Properties { get; } = [];

    /// <summary>
    /// Getter-only like Properties, so the dimension values read from JSON are added to this list.
    /// </summary>
    [JsonProperty("dimensionValues")] public List<DimensionValue> Dimensions { get; } = [];
}
