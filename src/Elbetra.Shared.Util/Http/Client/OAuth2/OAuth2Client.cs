/*
 * Gets and caches OAuth2 access tokens for a bearer-token client, keyed by Identifier. The token
 * dictionary and async lock are static, so every client in the process with the same Identifier
 * shares one token and one lock. GetAccessToken returns the cached token while its JWT passes
 * JwtUtil.IsValid. Otherwise it takes the per-identifier lock, requests a new token from
 * IssuerUrl, stores it in memory, runs the refreshed callbacks and saves it to the optional
 * persistent cache.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Security.Authentication;
using AsyncKeyedLock;
using Flurl;
using Flurl.Http;
using Elbetra.Shared.Util.Extensions;
using Elbetra.Shared.Util.Http.Client.OAuth2.Cache;
using Elbetra.Shared.Util.Http.Client.OAuth2.Utils;
using Elbetra.Shared.Util.Http.Throttling;

namespace Elbetra.Shared.Util.Http.Client.OAuth2;

public class OAuth2Client : BearerTokenClient {
    internal override string ServerUrl { get; set; } = null!;
    internal override Dictionary<string, string> DefaultHeaders { get; set; } = new();
    internal override TimeSpan? Timeout { get; set; }
    internal override TimeThrottler? Throttle { get; set; }
    internal Url IssuerUrl { get; set; } = null!;
    internal string Identifier { get; set; } = null!;
    internal string ClientId { get; set; } = null!;
    internal string ClientSecret { get; set; } = null!;
    internal ClientAuthentication? ClientAuthType { get; set; } = ClientAuthentication.BasicAuthHeader;
    internal GrantType GrantType { get; set; } = null!;
    internal string? Audience { get; set; }
    internal string[]? Scope { get; set; }

    private bool HasReadPersistantCache { get; set; }
    internal IOAuth2PersistantCache? PersistantCache { get; set; }

    internal List<Func<(OAuth2Token Token, string Identifier), Task>> OnPostTokensRefreshedAsync { get; } = new();
    internal Action<Dictionary<string, object>>? OnPreTokenRequest { get; set; }

    private static readonly ConcurrentDictionary<string, OAuth2Token> tokenCache = new();
    private static readonly AsyncKeyedLocker<string> locker = new();

    public void RemoveTokenCache() => tokenCache.TryRemove(Identifier, out _);
    internal void CacheTokenInMemory(OAuth2Token token) => tokenCache[Identifier] = token;

    internal override async Task<string> GetAccessToken(bool forceRefresh = false) {
        // A token found in the persistent cache overwrites the in-memory entry for this
        // identifier, including initial tokens set through the builder.
        if (PersistantCache != null && !HasReadPersistantCache) {
            HasReadPersistantCache = true;
            OAuth2Token? cachedToken = await PersistantCache.GetFromCache(Identifier);
            if (cachedToken != null)
                CacheTokenInMemory(cachedToken);
        }

        tokenCache.TryGetValue(Identifier, out OAuth2Token? token);
        if (IsValid(token) && !forceRefresh)
            return token!.AccessToken!;

        using (await locker.LockAsync(Identifier)) {
            // The cache is read again under the lock, so a caller that waited while another
            // refreshed finds the new token and, unless forceRefresh is set, does not request a
            // second one.
            tokenCache.TryGetValue(Identifier, out token);
            if (!IsValid(token) | forceRefresh) {
                // The old token's refresh token is passed on if there is one; it is null on a
                // first issue.
                token = await IssueToken(token?.RefreshToken);
                CacheTokenInMemory(token!);

                // Callbacks are awaited one by one in the order they were added, before the
                // persistent save. An exception from one skips the rest and the save.
                foreach (var func in OnPostTokensRefreshedAsync)
                    await func.Invoke((token!, Identifier));

                if (PersistantCache != null)
                    await PersistantCache.SaveToCache(Identifier, token!);
            }
        }

        // The new token is checked again because it may lack an access token or already be near
        // expiry; failure raises AuthenticationException naming the issuer.
        if (IsValid(token))
            return token!.AccessToken!;

        throw new AuthenticationException($"Failed to get a valid OAuth2Token from {IssuerUrl}");
    }

    /// <summary>
    /// Builds the form fields. Audience and refresh_token are added only when set, and scope only
    /// when non-empty, joined by spaces, so ["read","write"] becomes "read write". The configured
    /// grant type is sent even alongside a refresh token. OnPreTokenRequest may edit the fields
    /// before ClientAuthType picks the authentication style; a null type throws.
    /// </summary>
    private async Task<OAuth2Token?> IssueToken(string? refreshToken = null) {
        var tokenRequest = new Dictionary<string, object>();
        tokenRequest.AddIfValueNotNull("audience", Audience);
        tokenRequest.AddIfValueNotNull("grant_type", GrantType.Value);
        tokenRequest.AddIfValueNotNull("refresh_token", refreshToken);
        if (Scope.IsNotEmpty())
            tokenRequest.Add("scope", string.Join(" ", Scope!));

        OnPreTokenRequest?.Invoke(tokenRequest);
        
        return ClientAuthType switch {
            ClientAuthentication.BasicAuthHeader => await IssueTokenBasicAuthHeader(tokenRequest),
            ClientAuthentication.ClientCredentialsBody => await IssueTokenClientCredentialsBody(tokenRequest),
            _ => throw new Exception("Missing ClientAuthentication type")
        };
    }

    /// <summary>
    /// client_id and client_secret are added after OnPreTokenRequest ran, so that hook never sees
    /// them.
    /// </summary>
    private async Task<OAuth2Token?> IssueTokenClientCredentialsBody(Dictionary<string, object> tokenRequest) {
        tokenRequest.AddIfValueNotNull("client_id", ClientId);
        tokenRequest.AddIfValueNotNull("client_secret", ClientSecret);

        return await HttpUtil.ExecuteWithRetryAsync(() => new FlurlRequest(IssuerUrl)
            .WithSerializerSettings()
            .PostUrlEncodedAsync(tokenRequest)
            .ReceiveJson<OAuth2Token>());
    }

    private async Task<OAuth2Token?> IssueTokenBasicAuthHeader(Dictionary<string, object> tokenRequest) {
        return await HttpUtil.ExecuteWithRetryAsync(() => IssuerUrl
            .WithBasicAuth(ClientId, ClientSecret)
            .WithSerializerSettings()
            .PostUrlEncodedAsync(tokenRequest)
            .ReceiveJson<OAuth2Token>());
    }

    /// <summary>
    /// Validity rests only on the access token's exp claim and its five-minute margin, so exp = now
    /// + 200 s counts as invalid and causes a refresh.
    /// </summary>
    private static bool IsValid([NotNullWhen(true)] OAuth2Token? token) => JwtUtil.IsValid(token?.AccessToken);
}
