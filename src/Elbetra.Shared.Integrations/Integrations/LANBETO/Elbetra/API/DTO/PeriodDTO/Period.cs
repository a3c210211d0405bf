/*
 * Maps a named period with optional start and end dates from JSON. Closed is a plain bool, so a
 * missing closed field reads as false.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PeriodDTO;

public class Period : ExternalEntity
{
    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("startDate")]
    public DateTime? StartDate { get; set; }

    [JsonProperty("endDate")]
    public DateTime? EndDate { get; set; }

    [JsonProperty("description")]
    public string? Description { get; set; }

    [JsonProperty("closed")]
    public bool Closed { get; set; }
}
