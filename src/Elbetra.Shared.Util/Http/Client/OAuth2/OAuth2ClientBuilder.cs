/*
 * Fluent builder that configures one OAuth2Client in place and hands it out from Build. Setters
 * only store values. Build checks that server URL, issuer URL, client ID, secret, grant type and
 * identifier are set, then applies initial tokens and throttling. Those two are kept in builder
 * fields until Build because both are keyed by Identifier, which lets the setters be called in any
 * order.
 */
using Flurl;
using Elbetra.Shared.Util.Http.Client.OAuth2.Cache;
using Elbetra.Shared.Util.Http.Throttling;

namespace Elbetra.Shared.Util.Http.Client.OAuth2;

public class OAuth2ClientBuilder {
    private readonly OAuth2Client _client;
    private (int, TimeSpan)? _throttle;
    private OAuth2Token? _initialTokens;

    private OAuth2ClientBuilder() {
        _client = new OAuth2Client();
    }

    public static OAuth2ClientBuilder Create() => new ();
    public OAuth2ClientBuilder WithServerUrl(Url serverUrl) {
        _client.ServerUrl = serverUrl;
        return this;
    }

    public OAuth2ClientBuilder WithIssuerUrl(Url issuerUrl) {
        _client.IssuerUrl = issuerUrl;
        return this;
    }

    public OAuth2ClientBuilder WithIdentifier(string identifier) {
        _client.Identifier = identifier;
        return this;
    }

    public OAuth2ClientBuilder WithClientId(string clientId) {
        _client.ClientId = clientId;
        return this;
    }

    public OAuth2ClientBuilder WithClientSecret(string clientSecret) {
        _client.ClientSecret = clientSecret;
        return this;
    }

    public OAuth2ClientBuilder WithAudience(string audience) {
        _client.Audience = audience;
        return this;
    }

    public OAuth2ClientBuilder WithOnBeforeTokenRequest(Action<Dictionary<string,object>> modifyTokenRequest) {
        _client.OnPreTokenRequest = modifyTokenRequest;
        return this;
    }
    
    public OAuth2ClientBuilder WithTimeout(TimeSpan timeout) {
        _client.Timeout = timeout;
        return this;
    }

    /// <summary>
    /// Appends instead of replacing, so several callbacks can be registered; a null callback is
    /// ignored.
    /// </summary>
    public OAuth2ClientBuilder WithOnTokensRefreshedAsync(Func<(OAuth2Token Token, string Identifier), Task>? onTokensRefreshedAsync) {
        if (onTokensRefreshedAsync != null)
            _client.OnPostTokensRefreshedAsync.Add(onTokensRefreshedAsync);
        return this;
    }

    /// <summary>
    /// Replaces any earlier scope; with no arguments it stores an empty array, which IssueToken
    /// leaves out of the request.
    /// </summary>
    public OAuth2ClientBuilder WithScope(params string[] scope) {
        _client.Scope = scope;
        return this;
    }

    public OAuth2ClientBuilder WithGrantType(GrantType grantType) {
        _client.GrantType = grantType;
        return this;
    }
    
    public OAuth2ClientBuilder WithClientAuthentication(ClientAuthentication clientAuthentication) {
        _client.ClientAuthType = clientAuthentication;
        return this;
    }

    public OAuth2ClientBuilder WithPersistantCache(IOAuth2PersistantCache persistantCache) {
        _client.PersistantCache = persistantCache;
        return this;
    }

    /// <summary>
    /// Build puts these tokens into the process-wide in-memory cache under the identifier,
    /// replacing any token already there; null leaves that cache as it is.
    /// </summary>
    public OAuth2ClientBuilder WithInitialTokens(OAuth2Token? initialTokens) {
        _initialTokens = initialTokens;
        return this;
    }

    public OAuth2ClientBuilder WithDefaultHeaders(Dictionary<string, string> defaultHeaders) {
        _client.DefaultHeaders = defaultHeaders;
        return this;
    }

    public OAuth2ClientBuilder WithThrottle(int maxActionsPerTimeUnit, TimeSpan time) {
        _throttle = (maxActionsPerTimeUnit, time);
        return this;
    }

    public OAuth2Client Build() {
        // These checks catch only properties that were never set, since the client starts them as
        // null; empty strings pass.
        ArgumentNullException.ThrowIfNull(_client.ServerUrl, nameof(_client.ServerUrl));
        ArgumentNullException.ThrowIfNull(_client.IssuerUrl, nameof(_client.IssuerUrl));
        ArgumentNullException.ThrowIfNull(_client.ClientId, nameof(_client.ClientId));
        ArgumentNullException.ThrowIfNull(_client.ClientSecret, nameof(_client.ClientSecret));
        ArgumentNullException.ThrowIfNull(_client.GrantType, nameof(_client.GrantType));
        ArgumentNullException.ThrowIfNull(_client.Identifier, nameof(_client.Identifier));

        if (_initialTokens != null)
            _client.CacheTokenInMemory(_initialTokens);

        // The throttler comes from TimeThrottler.Get under the identifier; for example,
        // WithThrottle(10, TimeSpan.FromSeconds(1)) asks for 10 actions per second.
        if (_throttle.HasValue)
            _client.Throttle = TimeThrottler.Get(_client.Identifier, _throttle.Value.Item1, _throttle.Value.Item2);
        
        // Returns the same instance the builder changes, so setters called after Build still
        // affect the returned client.
        return _client;
    }
}
