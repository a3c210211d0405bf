using Microsoft.Extensions.Configuration;
using Elbetra.Shared.Integrations.Config;
using Elbetra.Shared.Util.Extensions;
using Elbetra.Shared.Util.Http.Client;
using Elbetra.Shared.Util.Http.Client.OAuth2;
using Elbetra.Shared.Util.Http.Client.OAuth2.Cache;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;

/// <summary>
/// Calls the platform API with a client-credentials token from the IAM issuer, kept under one
/// fixed identifier.
/// </summary>
public class ApiElbetraClient(IConfiguration config, IOAuth2PersistantCache cache) : ElbetraClient
{
    /// <summary>
    /// The same identifier is passed to the persistent cache by every instance of this class.
    /// </summary>
    private const string Identifier = "elbetra-api";

    /// <summary>
    /// Built once, when the instance is constructed, from the primary-constructor parameters. The
    /// getter returns that same client on every call, so every request from one instance shares its
    /// token handling.
    /// </summary>
    protected override BearerTokenClient Client { get; } = OAuth2ClientBuilder.Create()
        .WithServerUrl(config.GetConf(IntegrationAppConfig.InvoiceApi))
        .WithIssuerUrl(config.GetConf(IntegrationAppConfig.IamTokenIssuer))
        .WithClientId(config.GetConf(IntegrationAppConfig.IamClientId))
        .WithClientSecret(config.GetConf(IntegrationAppConfig.IamClientSecret))
        .WithAudience(config.GetConf(IntegrationAppConfig.IamAudience))
        .WithGrantType(GrantType.ClientCredentials)
        .WithPersistantCache(cache)
        .WithIdentifier(Identifier)
        .Build();
}
