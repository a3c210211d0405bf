/*
 * Describes a VAT code: the code, its description, an active flag and an optional percentage.
 */
using Elbetra.Shared.Util.Common;
using Elbetra.Shared.Util.Converters;
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.VatCodeDTO;

public class VatCode : ExternalEntity
{
    [JsonProperty("code")] public string? Code { get; set; }
    [JsonProperty("description")] public string? Description { get; set; }
    /// <summary>
    /// Non-nullable, so a missing "active" reads as false.
    /// </summary>
    [JsonProperty("active")] public bool Active { get; set; }
    [JsonProperty("percentage")] public decimal? Percentage { get; set; }
}
