/*
 * Holds one integration's setup for an organization: whether it is active, when it last ran, a
 * free-form property bag, and job feedback for each part. Code reads the bag with GetProperty or
 * TryGetProperty and writes it with SetProperty, which keeps null values out. JobFeedback is the
 * entry type that PartFeedbacks holds. Its Create method builds one entry from a status, a
 * stopwatch and the run's start time.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.OrganizationDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;
using Elbetra.Shared.Util.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;

public class IntegrationConfiguration : BaseEntity
{
    [JsonProperty("active")] public bool? Active { get; set; }
    [JsonProperty("lastRunDate")] public DateTimeOffset? LastRunDate { get; set; }
    [JsonProperty("properties")] public Dictionary<string, object?> Properties { get; } = [];
    [JsonProperty("integration")] public IntegrationName Integration { get; set; }
    [JsonProperty("organization")] public required Organization Organization { get; set; }
    [JsonProperty("partFeedbacks")] public Dictionary<string, JobFeedback?> PartFeedbacks { get; } = [];
    /// <summary>
    /// Not part of the JSON, unlike the SkipDelta flag on JobFeedback.
    /// </summary>
    [JsonIgnore] public bool SkipDelta { get; set; }

    public T? GetProperty<T>(string key) => Properties.Get<T>(key);
    /// <summary>
    /// Returns true when the key exists with a value that is not null. A failed conversion returns
    /// false.
    /// </summary>
    public bool TryGetProperty<T>(string key, [NotNullWhen(true)] out T? value)
    {
        var hasKey = Properties.TryGetValue(key, out var obj);

        try
        {
            // Objects and arrays stored as object arrive as JToken and go through ToObject, while
            // plain values are cast directly. For example, an integer kept as a boxed long and
            // read as int throws here, and the method returns false.
            value = hasKey && obj != null
                ? obj is JToken jToken
                    ? jToken.ToObject<T>()
                    : (T?)obj
                : default;
        }
        catch(Exception)
        {
            value = default;
            return false;
        }

        // A key stored with null, or a token that converts to null, also gives false.
        return hasKey && value != null;
    }

    public void SetProperty(string key, object? value)
    {
        // Setting null removes the key, so TryGetProperty then reports it as absent.
        if (value != null) Properties[key] = value;
        else Properties.Remove(key);
    }

    public string GetDescription() => $"{Integration} in {Organization.Name}";

    /// <summary>
    /// Newtonsoft calls a ShouldSerialize method by name, so Active is written only for
    /// InvoiceHistoryImport and left out for every other integration; reading is not affected.
    /// </summary>
    public bool ShouldSerializeActive() => Integration == IntegrationName.InvoiceHistoryImport;
}

public class JobFeedback
{
    [JsonProperty("correlationId")] public Guid? CorrelationId { get; set; }
    [JsonProperty("status")] public JobStatus? Status { get; set; }
    [JsonProperty("message")] public string? Message { get; set; }
    [JsonProperty("lastSuccessfulRun")] public DateTimeOffset? LastSuccessfulRun { get; set; }
    [JsonProperty("duration")] public double? Duration { get; set; }
    [JsonProperty("runOverride")] public bool? RunOverride { get; set; }
    [JsonProperty("skipDelta")] public bool? SkipDelta { get; set; }

    /// <summary>
    /// Only a Success status moves LastSuccessfulRun to startTime; otherwise the previous value is
    /// kept. Override and skip-delta flags are always reset to false. Duration is in milliseconds,
    /// e.g. 1.5 s gives 1500.
    /// </summary>
    public static JobFeedback Create(JobStatus status, Stopwatch sw, DateTimeOffset startTime, DateTimeOffset? prevSuccessfulRun, Guid? runId = null, string? message = null) =>
        new()
        {
            Status = status,
            LastSuccessfulRun = status == JobStatus.Success
                ? startTime
                : prevSuccessfulRun,
            Duration = sw.Elapsed.TotalMilliseconds,
            CorrelationId = runId,
            Message = message,
            RunOverride = false,
            SkipDelta = false,
        };
}
