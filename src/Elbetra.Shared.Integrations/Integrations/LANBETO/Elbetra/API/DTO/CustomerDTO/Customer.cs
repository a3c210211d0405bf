/*
 * The JSON shape of a customer: name, organization number, a list of organizations and an untyped
 * tenant value.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.CustomerDTO;

public class Customer : BaseEntity
{
    /// <summary>
    /// The NotNull return attribute only steers nullability analysis; nothing at runtime stops a
    /// null from being set or returned.
    /// </summary>
    [JsonProperty("name")] public string? Name { [return: NotNull] get; set; }
    [JsonProperty("orgNumber")] public string? OrgNumber { [return: NotNull] get; set; }
    [JsonProperty("organizations")] public List<string> Organizations { get; set; } = [];
    [JsonProperty("tenant")] public object? Tenant { get; set; }
}
