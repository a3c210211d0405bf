/*
 * Registers the API-backed ElbetraClient and a caller-chosen persistent OAuth2 cache as transient
 * services, so each resolution creates new instances.
 */
using Microsoft.Extensions.DependencyInjection;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Util.Http.Client.OAuth2.Cache;

namespace Elbetra.Shared.Integrations.Extensions;

public static class ServiceCollectionExtensions
{
    public static void AddApiElbetraClient<T>(this IServiceCollection services)
        where T : class, IOAuth2PersistantCache
    {
        services.AddTransient<IOAuth2PersistantCache, T>();
        services.AddTransient<ElbetraClient, ApiElbetraClient>();
    }
}
