/*
 * JSON body carrying an authorization code and an integration name; both start null despite their
 * non-nullable types.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Util.Http.Client.OAuth2.DTO;

public class TokenRequest {
    [JsonProperty("code")]
    public string Code { get; set; } = null!;
        
    [JsonProperty("integration")]
    public string Integration { get; set; } = null!;
}
