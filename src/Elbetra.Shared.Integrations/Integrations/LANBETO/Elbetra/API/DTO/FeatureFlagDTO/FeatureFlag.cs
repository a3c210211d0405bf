/*
 * Pairs a named on/off switch with optional conditions: a start time and sets of user emails and
 * tenant ids.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.FeatureFlagDTO;

public class FeatureFlag
{
    [JsonProperty("name")] public string? Name { get; set; }
    [JsonProperty("description")] public string? Description { get; set; }
    [JsonProperty("enabled")] public bool Enabled { get; set; }
    [JsonProperty("conditions")] public FeatureFlagsConditions? Conditions { get; set; }
}

public class FeatureFlagsConditions
{
    [JsonProperty("startDate")] public DateTimeOffset? StartDate { get; set; }
    /// <summary>
    /// Both sets are private, but JsonProperty makes Newtonsoft read and write them anyway; only
    /// this class can reach them.
    /// </summary>
    [JsonProperty("userEmails")] private HashSet<string> UserEmails { get; } = [];
    [JsonProperty("tenantIds")] private HashSet<Guid> TenantIds { get; } = [];
}
