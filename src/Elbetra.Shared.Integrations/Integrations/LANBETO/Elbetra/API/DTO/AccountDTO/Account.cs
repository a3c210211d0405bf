using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO;

/// <summary>
/// Both fields are nullable, so a payload may carry either, both or neither.
/// </summary>
public class Account : ExternalEntity
{
    [JsonProperty("number")] public string? Number { get; set; }
    [JsonProperty("name")] public string? Name { get; set; }
}
