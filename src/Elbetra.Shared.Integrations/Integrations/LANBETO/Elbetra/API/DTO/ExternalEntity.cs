/*
 * Adds an externalId field to the shared entity base; unlike the base fields, it is written even
 * when null.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO;

public abstract class ExternalEntity : BaseEntity
{
    [JsonProperty("externalId")] public string? ExternalId { get; set; }
}
