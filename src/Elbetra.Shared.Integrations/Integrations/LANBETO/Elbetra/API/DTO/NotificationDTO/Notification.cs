/*
 * Maps a notification from JSON on top of the BaseEntity fields. Status defaults to Completed when
 * the JSON omits it. The parameter map and both id sets start empty, so callers can add to them
 * without a null check.
 */
using Newtonsoft.Json;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.NotificationDTO.Enums;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.NotificationDTO;

public class Notification : BaseEntity
{
    [JsonProperty("url")]
    public string? Url { get; set; }

    [JsonProperty("orgNumber")]
    public string? OrgNumber { get; set; }

    [JsonProperty("notificationType")]
    public NotificationType NotificationType { get; set; }

    [JsonProperty("notificationStatus")]
    public NotificationStatus NotificationStatus { get; set; } = NotificationStatus.Completed;

    /// <summary>
    /// Values are typed as object, so Json.NET turns nested JSON objects and arrays into JToken
    /// instances, not typed models.
    /// </summary>
    [JsonProperty("parameters")]
    public Dictionary<string, object> Parameters { get; set; } = [];

    /// <summary>
    /// HashSet, so a duplicate id in the JSON array is stored once.
    /// </summary>
    [JsonProperty("targetAuthIds")]
    public HashSet<string> TargetAuthIds { get; set; } = [];

    [JsonProperty("readByAuthIds")]
    public HashSet<string> ReadByAuthIds { get; set; } = [];
}
