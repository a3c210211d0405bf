/*
 * Supplies the id, creation time and update time that the API's JSON entities share; Json.NET
 * leaves each one out of the written JSON while it is null.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO;

public abstract class BaseEntity
{
    [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)] public string? Id { get; set; }
    [JsonProperty("creationTime", NullValueHandling = NullValueHandling.Ignore)] public DateTimeOffset? CreationTime { get; set; }
    [JsonProperty("updateTime", NullValueHandling = NullValueHandling.Ignore)] public DateTimeOffset? UpdateTime { get; set; }
}
