/*
 * Holds one supplier bank account: its number, name and bank codes in the formats the API names.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;

public class SupplierBankAccount
{
    [JsonProperty("number")] public string? Number { get; set; }
    [JsonProperty("name")] public string? Name { get; set; }
    [JsonProperty("bic")] public string? Bic { get; set; }
    [JsonProperty("swift")] public string? Swift { get; set; }
    [JsonProperty("bban")] public string? Bban { get; set; }
    [JsonProperty("code")] public string? Code { get; set; }
    [JsonProperty("iban")] public string? Iban { get; set; }
    [JsonProperty("clearingNumber")] public string? ClearingNumber { get; set; }
    /// <summary>
    /// Non-nullable, so an account whose JSON has no "active" reads as inactive, and the flag is
    /// always written.
    /// </summary>
    [JsonProperty("active")] public bool Active { get; set; }
}
