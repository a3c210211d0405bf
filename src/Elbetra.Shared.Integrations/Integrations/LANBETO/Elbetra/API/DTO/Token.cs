/*
 * Holds an access token and a refresh token under a keyword, as read from or written to JSON.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO;

public class Token
{
    [JsonProperty("keyword")] public string Keyword { get; set; }
    [JsonProperty("accessToken")] public string AccessToken { get; set; }
    [JsonProperty("refreshToken")] public string RefreshToken { get; set; }
}
