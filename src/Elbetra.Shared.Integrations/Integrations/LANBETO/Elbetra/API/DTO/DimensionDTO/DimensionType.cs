/*
 * The JSON shape of a dimension type: code, name, singular and plural translation keys, an active
 * flag and a property bag that GetProperty reads through the shared Get extension.
 */
using System.Collections.Generic;
using Elbetra.Shared.Util.Extensions;
using Newtonsoft.Json;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DimensionDTO;

public class DimensionType : ExternalEntity
{
    [JsonProperty("code")] public string? Code {get; set; }
    [JsonProperty("name")] public string? Name { get; set; }
    [JsonProperty("translationKeySingular")] public string? TranslationKeySingular { get; set; }
    [JsonProperty("translationKeyPlural")] public string? TranslationKeyPlural {get; set; }
    [JsonProperty("description")] public string? Description {get; set; }
    [JsonProperty("active")] public bool Active { get; set; }
    /// <summary>
    /// Get-only, so deserialization can only add to this instance, and it is never null.
    /// </summary>
    [JsonProperty("properties")] public Dictionary<string, object?> Properties { get; } = [];

    public T? GetProperty<T>(string key) => Properties.Get<T>(key);
}
