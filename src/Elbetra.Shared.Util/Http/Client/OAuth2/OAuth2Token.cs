/*
 * JSON shape of a token endpoint reply, also kept in memory and in persistent caches; validity
 * comes from the access token's exp claim, not from ExpiresIn.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Util.Http.Client.OAuth2;

public class OAuth2Token {
    [JsonProperty("access_token")]
    public string? AccessToken { get; set; }

    [JsonProperty("refresh_token")]
    public string? RefreshToken { get; set; }

    [JsonProperty("token_type")]
    public string? TokenType { get; set; }

    [JsonProperty("scope")]
    public string? Scope { get; set; }

    [JsonProperty("expires_in")]
    public int? ExpiresIn { get; set; }
}
