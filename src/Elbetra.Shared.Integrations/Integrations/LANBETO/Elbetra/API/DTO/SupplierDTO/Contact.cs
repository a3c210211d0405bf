/*
 * Holds a supplier's contact person: an external id, a name and the ways to reach them, all as
 * nullable JSON strings.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;

public class Contact
{
    [JsonProperty("externalId")] public string? ExternalId { get; set; }
    [JsonProperty("name")] public string? Name { get; set; }
    [JsonProperty("email")] public string? Email { get; set; }
    [JsonProperty("phone")] public string? Phone { get; set; }
    [JsonProperty("website")] public string? Website { get; set; }
    [JsonProperty("fax")] public string? Fax { get; set; }
}
