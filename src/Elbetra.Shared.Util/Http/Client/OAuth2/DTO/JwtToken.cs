using Newtonsoft.Json;

namespace Elbetra.Shared.Util.Http.Client.OAuth2.DTO;

/// <summary>
/// Claims read from a JWT payload; aud is an object because it may be a string or an array.
/// </summary>
public class JwtToken {
    [JsonProperty("iss")]
    public string? Iss { get; set; }
        
    [JsonProperty("sub")]
    public string? Sub { get; set; }
        
    [JsonProperty("aud")]
    public object? Aud { get; set; }
        
    [JsonProperty("azp")]
    public string? Azp { get; set; }
        
    [JsonProperty("gty")]
    public string? Gty { get; set; }
        
    [JsonProperty("iat")]
    public long? Iat { get; set; }
        
    [JsonProperty("exp")]
    public long? Exp { get; set; }

    /// <summary>
    /// True unless exp lies more than five minutes after now, e.g. exp = now + 240 s gives
    /// true; a missing exp also gives true.
    /// </summary>
    public bool IsExpired() {
        return !(DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds() < Exp);
    }
}
