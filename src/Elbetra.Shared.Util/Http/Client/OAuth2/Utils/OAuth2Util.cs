/*
 * Builds form-encoded request bodies by hand, one for exchanging an authorization code and one for
 * revoking a token.
 */
using System.Web;

namespace Elbetra.Shared.Util.Http.Client.OAuth2.Utils;

public static class OAuth2Util {
    /// <summary>
    /// Code and redirect_uri are URL-encoded; the grant type goes into the body as given.
    /// </summary>
    public static string GetTokenExchangeBody(GrantType grantType, string code, string redirectUri) {
        return string.Join("&",
            $"grant_type={grantType.Value}",
            $"code={HttpUtility.UrlEncode(code)}",
            $"redirect_uri={HttpUtility.UrlEncode(redirectUri)}");
    }
    
    /// <summary>
    /// Maps the token type to its token_type_hint value, and any other enum value throws
    /// ArgumentOutOfRangeException. The token is inserted into the body exactly as passed.
    /// </summary>
    public static string GetTokenRevokeBody(TokenType type, string token) {
        string tokenTypeHint = type switch {
            TokenType.AccessToken => "access_token",
            TokenType.RefreshToken => "refresh_token",
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null) 
        };

        return string.Join("&",
            $"token_type_hint={tokenTypeHint}",
            $"token={token}");
    }
}
