namespace Elbetra.Shared.Util.Http.Client.OAuth2;

/// <summary>
/// Chooses the token_type_hint value in OAuth2Util.GetTokenRevokeBody.
/// </summary>
public enum TokenType {
    AccessToken,
    RefreshToken
}
