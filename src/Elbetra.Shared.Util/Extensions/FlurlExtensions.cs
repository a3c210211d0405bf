/*
 * Extends Flurl URLs and requests with conditional path and header helpers, serializer and logging
 * flags, bearer-token reading, paged fetching and download-to-Base64.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http.Json;
using Flurl;
using Flurl.Http;
using Flurl.Http.Configuration;
using Newtonsoft.Json;
using Elbetra.Shared.Util.Common;

namespace Elbetra.Shared.Util.Extensions;

public static class FlurlExtensions
{
    /// <summary>
    /// WithIgnoreLogging sets this marker header and IsIgnoreLogging reads it back; the header is
    /// sent with the request like any other.
    /// </summary>
    public const string IgnoreLoggingHeader = "X-Win-Ignore-Logging";

    [SuppressMessage("ReSharper", "NotDisposedResourceIsReturned")]
    public static Url AppendPathSegmentIf(this Url source, bool condition, string pathSegment)
    {
        // The Url is changed in place, so the caller's instance gains the segment; returning it
        // allows chaining.
        if (condition)
            source.AppendPathSegment(pathSegment);

        return source;
    }

    [SuppressMessage("ReSharper", "NotDisposedResourceIsReturned")]
    public static IFlurlRequest WithHeaderIf(this Url source, bool condition, string name, object value) =>
        condition ? source.WithHeader(name, value) : new FlurlRequest(source);

    public static T WithHeaderIf<T>(this T source, bool condition, string name, object value) where T : IHeadersContainer =>
        condition ? source.WithHeader(name, value) : source;

    public static IFlurlRequest WithContentType(this IFlurlRequest source, string contentType) => source.WithHeader("Content-Type", contentType);

    /// <summary>
    /// Every "Bearer " in the value is removed, not only a leading one; a missing Authorization
    /// header gives an empty string.
    /// </summary>
    public static string GetBearerToken(this IFlurlRequest source) =>
        source.Headers.TryGetFirst("Authorization", out var headerText) ? headerText.Replace("Bearer ", "") : string.Empty;

    public static IFlurlRequest WithSerializerSettings(this IFlurlRequest source, JsonSerializerSettings? settings = null)
    {
        source.Settings.JsonSerializer = JsonUtil.DefaultSerializer(settings);

        return source;
    }

    public static IFlurlRequest WithIgnoreLogging(this IFlurlRequest source)
    {
        source.Headers.AddOrReplace(IgnoreLoggingHeader, "true");
        
        return source;
    }

    public static bool IsIgnoreLogging(this IFlurlRequest source)
    {
        source.Headers.TryGetFirst(IgnoreLoggingHeader, out var headerText);
        // Only the exact, case-sensitive "true" counts; a missing header leaves headerText null
        // and gives false.
        return headerText == "true";
    }
    
    [SuppressMessage("ReSharper", "NotDisposedResourceIsReturned")]
    public static async Task<List<TResult>> FetchAll<TResponse, TResult>(
        this IFlurlRequest source,
        int size,
        Predicate<TResponse> hasNext,
        Func<IFlurlRequest, (int page, int size), IFlurlRequest> nextPage,
        Func<TResponse, List<TResult>> responseConverter)
    {
        // Pages start at 1 and go up by one after each call. Because of the do-while, at least one
        // request is always made, and hasNext is checked on the latest response. Example: if
        // hasNext is false on page 3, pages 1, 2 and 3 are requested and their items are returned
        // in that order.
        var page = 1;
        
        var result = new List<TResult>();
        TResponse nextPageResponse;
        do 
        {
            nextPageResponse = await nextPage(source, (page++, size)).GetJsonAsync<TResponse>();
            result.AddRange(responseConverter(nextPageResponse));
        } while (hasNext(nextPageResponse));
        
        return result;
    }
    
    public static async Task<string> GetBase64Async(this string url)
    {
        // The whole response is held in memory before it is encoded.
        var bytes = await url.GetBytesAsync();
        return Convert.ToBase64String(bytes);
    }
}
