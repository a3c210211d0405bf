/*
 * Describes a tag: its name, its type, whether it is an ERP tag, a dictionary of free-form
 * properties and a set of features.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.TagDTO.Enums;
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.TagDTO;

public class Tag : ExternalEntity
{
    [JsonProperty("name")] public string? Name { get; set; }
    [JsonProperty("type")] public TagType? Type { get; set; }
    [JsonProperty("erpTag")] public bool? ErpTag { get; set; }
    [JsonProperty("properties")] public Dictionary<string, object?> Properties { get; } = [];
    /// <summary>
    /// Getter-only collections are filled in place by Json.NET; as a HashSet, a feature listed
    /// twice in the JSON is kept once.
    /// </summary>
    [JsonProperty("features")] public HashSet<TagFeature> Features { get; } = [];
}
