/*
 * The JSON shape of one dimension value: code, name, description, an optional wrapped active flag
 * and the full dimension type it belongs to.
 */
using Elbetra.Shared.Util.Extensions;
using Newtonsoft.Json;
using Elbetra.Shared.Util.Common;
using Elbetra.Shared.Util.Converters;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DimensionDTO;

public class DimensionValue : ExternalEntity
{
    [JsonProperty("code")] public string? Code {get; set; }
    [JsonProperty("name")] public string? Name { get; set; }
    [JsonProperty("description")] public string? Description { get; set; }

    /// <summary>
    /// A null wrapper is left out of the written JSON; the named converter handles the wrapper
    /// otherwise.
    /// </summary>
    [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(NullableWrapperConverter<bool>))]
    public NullableWrapper<bool>? Active { get; set; }

    [JsonProperty("dimensionType")] public DimensionType? Type { get; set; }
}
