/*
 * JSON shape holding an access token and a refresh token; either may be absent and then stays
 * null.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Util.Http.Client.OAuth2.DTO;

public class TokenResponse {
    [JsonProperty("access_token")]
    public string? AccessToken { get; set; }
        
    [JsonProperty("refresh_token")]
    public string? RefreshToken { get; set; }
}
