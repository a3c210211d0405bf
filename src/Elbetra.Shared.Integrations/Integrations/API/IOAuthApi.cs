/*
 * Describes an OAuth exchange: a write-only token setter, a required code-for-token exchange, and
 * revocation that by default reports success without doing anything.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO;
using Elbetra.Shared.Util.Http.Client.OAuth2.DTO;

namespace Elbetra.Shared.Integrations.Integrations.API;

public interface IOAuthApi
{
    public Token? Token { set; }

    public Task<TokenResponse> ExchangeToken(string code);

    public Task<RevokeResponse> RevokeToken(Token token)
        => Task.FromResult(new RevokeResponse { Revoked = true });
}
