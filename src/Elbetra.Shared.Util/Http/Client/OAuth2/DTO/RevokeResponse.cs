/*
 * JSON shape of a revoke reply, mapping the revoked flag to a bool.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Util.Http.Client.OAuth2.DTO;

public class RevokeResponse {
    [JsonProperty("revoked")]
    public bool Revoked { get; set; }
}
