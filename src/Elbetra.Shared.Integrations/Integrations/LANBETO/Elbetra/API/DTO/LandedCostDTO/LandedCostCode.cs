/*
 * Maps a landed cost code from JSON, adding code, description and allocation method to the
 * ExternalEntity fields. It nests whole VatCode and Account objects.
 */
using Newtonsoft.Json;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.LandedCostDTO.Enums;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.LandedCostDTO;

public class LandedCostCode : ExternalEntity
{
    [JsonProperty("code")]
    public string? Code { get; set; }

    [JsonProperty("description")]
    public string? Description { get; set; }

    /// <summary>
    /// Nullable, so an absent allocationMethod stays null instead of falling back to the enum's
    /// first value.
    /// </summary>
    [JsonProperty("allocationMethod")]
    public AllocationMethod? AllocationMethod { get; set; }

    [JsonProperty("vatCode")]
    public VatCodeDTO.VatCode? VatCode { get; set; }

    [JsonProperty("account")]
    public AccountDTO.Account? Account { get; set; }
}
