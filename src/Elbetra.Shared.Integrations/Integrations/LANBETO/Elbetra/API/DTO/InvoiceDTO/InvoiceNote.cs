/*
 * The JSON shape of a note on an invoice: its text, author name, an optional custom creation time
 * and user details.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.UserDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;
using Newtonsoft.Json;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InvoiceDTO;

public class InvoiceNote : BaseEntity
{
    [JsonProperty("text")] public string? Text {get; set; }
    [JsonProperty("author")] public string? Author {get; set; }
    [JsonProperty("customCreationTime")] public DateTimeOffset? CustomCreationTime {get; set; }
    [JsonProperty("user")]
    public UserDetails? User { get; set; }
}
