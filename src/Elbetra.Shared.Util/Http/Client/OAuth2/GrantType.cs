/*
 * Fixed set of OAuth2 grant types. The private constructor allows only the three static instances,
 * and Value is the exact string sent as grant_type.
 */
namespace Elbetra.Shared.Util.Http.Client.OAuth2;

public class GrantType {
    public string Value { get; }

    private GrantType(string value) {
        Value = value;
    }

    public static readonly GrantType ClientCredentials = new("client_credentials");
    public static readonly GrantType RefreshToken = new("refresh_token");
    public static readonly GrantType AuthorizationCode = new("authorization_code");
}
