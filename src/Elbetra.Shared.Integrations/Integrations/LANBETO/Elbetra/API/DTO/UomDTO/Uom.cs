/*
 * Describes a unit-of-measure conversion from one unit to another, with a rate and a mode for
 * applying it, as JSON fields.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.UomDTO.Enums;
using Elbetra.Shared.Util.Converters;
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.UomDTO;

public class Uom
{
    [JsonProperty("fromUnit")] public string? FromUnit { get; set; }
    [JsonProperty("toUnit")] public string? ToUnit { get; set; }
    [JsonProperty("supplementaryMeasureUnit")] public string? SupplementaryMeasureUnit { get; set; }
    /// <summary>
    /// Nullable double, so a missing rate stays null rather than becoming 0.
    /// </summary>
    [JsonProperty("unitRate")] public double? UnitRate { get; set; }
    /// <summary>
    /// Not nullable, so JSON without "unitMultDiv" reads as the enum's zero value, and the field is
    /// always written.
    /// </summary>
    [JsonProperty("unitMultDiv")] public UnitMultDiv UnitMultDiv { get; set; }
    [JsonProperty("externalId")] public string? ExternalId { get; set; }
}
