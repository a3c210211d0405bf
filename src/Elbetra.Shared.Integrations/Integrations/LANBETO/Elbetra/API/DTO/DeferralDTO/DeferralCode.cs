/*
 * The JSON shape of a deferral code: code, description, active flag and an optional type.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DeferralDTO.Enums;
using Newtonsoft.Json;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DeferralDTO;

public class DeferralCode : ExternalEntity
{
    [JsonProperty("code")]
    public string? Code {get; set;}
    [JsonProperty("description")]
    public string? Description {get; set;}
    /// <summary>
    /// Not nullable, so a payload without this key leaves it false.
    /// </summary>
    [JsonProperty("active")]
    public bool Active {get; set;}
    [JsonProperty("type")]
    public DeferralCodeType? Type {get; set;}
}
