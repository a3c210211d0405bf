/*
 * Extends OAuth2ClientBuilder in two ways: refreshed OAuth2 tokens are stored through an
 * ElbetraClient, and the builder's identifier is formed from an identifier and an integration name
 * via TokenUtil.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Utils;
using Elbetra.Shared.Util.Http.Client.OAuth2;

namespace Elbetra.Shared.Integrations.Extensions;

public static class OAuth2ClientBuilderExtensions
{
    public static OAuth2ClientBuilder WithPersistOnTokenRefreshed(
        this OAuth2ClientBuilder oAuth2ClientBuilder,
        ElbetraClient? elbetraClient)
    {
        // With no client, the builder is returned unchanged and no refresh callback is registered,
        // so refreshed tokens are not stored.
        if (elbetraClient == null)
            return oAuth2ClientBuilder;

        oAuth2ClientBuilder.WithOnTokensRefreshedAsync(async data =>
        {
            // The callback data splits into the new token and its identifier, and that identifier
            // becomes the stored Token's keyword.
            var (oAuth2Token, identifier) = data;

            var token = new Token
            {
                Keyword = identifier,
                AccessToken = oAuth2Token.AccessToken,
                RefreshToken = oAuth2Token.RefreshToken,
            };

            // The Put is awaited inside the callback, so the callback completes only after the
            // token has been sent.
            await elbetraClient.Put(token);
        });

        return oAuth2ClientBuilder;
    }

    /// <summary>
    /// Turns the pair into one keyword with TokenUtil and passes it to the builder's own string
    /// overload.
    /// </summary>
    public static OAuth2ClientBuilder WithIdentifier(
        this OAuth2ClientBuilder oAuth2ClientBuilder,
        string identifier,
        IntegrationName integrationName)
        => oAuth2ClientBuilder.WithIdentifier(TokenUtil.GetTokenKeyword(identifier, integrationName));
}
