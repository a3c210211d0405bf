/*
 * Stores OAuth2 tokens as JSON through LocalCacheUtil, keyed by identifier, and wraps those
 * synchronous calls in completed tasks to satisfy IOAuth2PersistantCache.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using Elbetra.Shared.Util.Cache;

namespace Elbetra.Shared.Util.Http.Client.OAuth2.Cache
{
	[PublicAPI]
	public class OAuth2LocalFileCache : IOAuth2PersistantCache
	{
		public Task<OAuth2Token> GetFromCache(string identifier)
		{
			var cache = LocalCacheUtil.ReadJson<OAuth2Token>(identifier);
			return Task.FromResult(cache.Value);
		}

		public Task SaveToCache(string identifier, OAuth2Token token)
		{
			LocalCacheUtil.WriteJson(identifier, token);
			return Task.CompletedTask;
		}
	}
}
