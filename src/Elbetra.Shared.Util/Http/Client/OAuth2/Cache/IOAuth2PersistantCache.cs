namespace Elbetra.Shared.Util.Http.Client.OAuth2.Cache;

/// <summary>
/// Keeps OAuth2 tokens between runs, one per identifier.
/// </summary>
public interface IOAuth2PersistantCache {
    Task<OAuth2Token?> GetFromCache(string identifier);
    Task SaveToCache(string identifier, OAuth2Token token);
}
