/*
 * Holds a supplier location, which adds only a location name to the external entity fields.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;

public class SupplierLocation : ExternalEntity
{
    [JsonProperty("locationName")] public string? LocationName { get; set; }
}
