/*
 * Carries the outcome of scheduling an integration job, serialized with Newtonsoft.Json under
 * lower-case names; every property except status is left out of the JSON when null, so a result
 * may hold just a status and description.
 */
using Newtonsoft.Json;
using Elbetra.Shared.Integrations.DTO.Enums;

namespace Elbetra.Shared.Integrations.DTO;

public class ScheduleJobResult
{
    [JsonProperty("status")]
    public ResponseStatus Status { get; set; }

    /// <summary>
    /// Typed as object, so its JSON shape depends on the runtime type assigned.
    /// </summary>
    [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
    public object? Data { get; set; }

    [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
    public string? Message { get; set; }

    [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
    public string? Description { get; set; }

    /// <summary>
    /// Holds the caught exception itself, serialized by Newtonsoft's default handling.
    /// </summary>
    [JsonProperty("exception", NullValueHandling = NullValueHandling.Ignore)]
    public Exception? Exception { get; set; }

    [JsonProperty("integration", NullValueHandling = NullValueHandling.Ignore)]
    public Integration? Integration { get; set; }
}
