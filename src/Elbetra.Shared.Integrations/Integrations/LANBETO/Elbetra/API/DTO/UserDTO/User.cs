using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Permissions;
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.UserDTO;

public class User
{
    [JsonProperty("userDetails")] public UserDetails UserDetails { get; set; } = null!; // DTO object is initialized by framework
    [JsonProperty("auth0")] public Auth0UserProfile Auth0 { get; set; } = null!; // DTO object is initialized by framework
}

/// <summary>
/// Public fields rather than properties. Newtonsoft still maps them through their attributes.
/// </summary>
public class Auth0UserProfile
{
    [JsonProperty("name")] public string Name = null!; // DTO object is initialized by framework
    [JsonProperty("email")] public string Email = null!; // DTO object is initialized by framework
}

public class UserDetails
{
    [JsonProperty("authId")] public string AuthId = null!; // DTO object is initialized by framework
    /// <summary>
    /// Keyed maps of permission sets start empty, so lookups work even when JSON omits them.
    /// </summary>
    [JsonProperty("permissions")] public Dictionary<string, HashSet<OrganizationPermission>> Permissions { get; set; } = [];
    [JsonProperty("customerPermissions")] public Dictionary<string, HashSet<CustomerPermission>> CustomerPermissions { get; set; } = [];
}
