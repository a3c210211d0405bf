/*
 * Holds a supplier's postal address and website as plain nullable JSON fields.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;

public class Address
{
    [JsonProperty("street")] public string? Street { get; set; }
    [JsonProperty("city")] public string? City { get; set; }
    [JsonProperty("postalCode")] public string? PostalCode { get; set; }
    [JsonProperty("country")] public string? Country { get; set; }
    [JsonProperty("websiteUrl")] public string? WebsiteUrl { get; set; }
}
