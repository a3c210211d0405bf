/*
 * Sends authenticated HTTP requests through Flurl to a server and token source that a subclass
 * supplies. Each public call method passes ExecuteRequest a lambda that makes one Flurl call on a
 * prepared request. ExecuteRequest waits on the optional throttle once, then runs that lambda
 * under three nested Polly policies. Each attempt rebuilds the request in BuildRequest, which
 * fetches the current token, so a retry can pick up a new token. A 401 makes the next attempt
 * force a token refresh, and a 429 is retried after a fixed pause.
 */
using System.Data;
using System.Net;
using Flurl;
using Flurl.Http;
using Flurl.Http.Content;
using Flurl.Http.Newtonsoft;
using Flurl.Http.Xml;
using JWT;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using Elbetra.Shared.Util.Extensions;
using Elbetra.Shared.Util.Http.Throttling;
using Policy = Polly.Policy;
using System.Xml.Linq;

namespace Elbetra.Shared.Util.Http.Client;

/// <summary>
/// Subclasses supply the server URL, throttle, default headers and token; between calls the base
/// class keeps no token state of its own.
/// </summary>
public abstract class BearerTokenClient
{
    #region properties

    /// <summary>
    /// Base of every request URL; BuildRequest replaces a null value with an empty string, which
    /// leaves the URL relative.
    /// </summary>
    internal abstract string                       ServerUrl     { get; set; }
    /// <summary>
    /// When set, it is awaited once per ExecuteRequest call, before the retry policies start, so
    /// retried attempts are not throttled again.
    /// </summary>
    internal abstract TimeThrottler?               Throttle      { get; set; }
    /// <summary>
    /// Applied on every attempt before the per-call headers, so a per-call header with the same
    /// name is set after the default one.
    /// </summary>
    internal abstract Dictionary<string, string>?  DefaultHeaders { get; set; }

    /// <summary>
    /// A null value makes BuildRequest fall back to 100 seconds; the 30-second default holds only
    /// for subclasses that do not override this property.
    /// </summary>
    internal virtual TimeSpan? Timeout { get; set; } = TimeSpan.FromSeconds(30);

    #endregion

    #region methods

    /// <summary>
    /// Called with false at the start of every attempt, and with true only after a 401 when the
    /// next attempt would resend the token that failed.
    /// </summary>
    internal abstract Task<string?> GetAccessToken(bool forceRefresh = false);

    #region public

    public async Task<IFlurlResponse> Get
        ( UrlPath                      urlPath
        , Dictionary<string, string>?  headers       = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest(urlPath, static async request => await request.GetAsync(), headers, ignoreLogging);

    public async Task<string> GetText
        ( UrlPath                      urlPath
        , Dictionary<string, string>?  headers       = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest(urlPath, static async request => await request.GetStringAsync(), headers, ignoreLogging);

    public async Task<XDocument> GetXml
        ( UrlPath                      urlPath
        , Dictionary<string, string>?  headers       = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest(urlPath, static async request => await request.GetXDocumentAsync(), headers, ignoreLogging);

    /// <summary>
    /// The whole FetchAll call, every page included, counts as a single attempt for the retry
    /// policies in ExecuteRequest; size is handed to FetchAll unchanged.
    /// </summary>
    public async Task<List<TResult>> GetJsonFetchAll<TResponse, TResult>
        ( UrlPath                               urlPath
        , Predicate<TResponse>                  hasNext
        , Func<IFlurlRequest, (int page, int pageSize), IFlurlRequest>  nextPage
        , Func<TResponse, List<TResult>>        responseConverter
        , Dictionary<string, string>?           headers       = null
        , int                                   size          = 100
        , bool                                  ignoreLogging = false
        )
        => await ExecuteRequest(urlPath, async request =>
            await request.FetchAll(size, hasNext, nextPage, responseConverter),
            headers,
            ignoreLogging
        );

    public async Task<T> GetJson<T>
        ( UrlPath                      urlPath
        , Dictionary<string, string>?  headers       = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest(urlPath, async request => await request.GetJsonAsync<T>(), headers, ignoreLogging);

    public async Task<IList<object>> GetJsonList
        ( UrlPath                      urlPath
        , Dictionary<string, string>?  headers       = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest(urlPath,
            async request => await request.GetJsonListAsync(),
            headers,
            ignoreLogging
        );

    public async Task<(Stream file, string? fileName, string? contentType)> GetFile
        ( UrlPath                      urlPath
        , Dictionary<string, string>?  headers       = null
        , bool                         ignoreLogging = false
        )
    {
        // The caller owns the returned stream, which is the response body; the file name and
        // content type come from the response headers through HttpUtil and may be null.
        IFlurlResponse response = await ExecuteRequest(urlPath, static async request => await request.GetAsync(), headers, ignoreLogging);

        Stream  file        = await response.GetStreamAsync();
        string? fileName    = HttpUtil.TryGetFileNameFromHeaders(response.ResponseMessage);
        string? contentType = HttpUtil.TryGetContentTypeFromHeaders(response.ResponseMessage);

        return (file, fileName, contentType);
    }

    public async Task PostFile
        ( UrlPath                                    urlPath
        , string                                     name
        , Stream                                     stream
        , string?                                    fileName
        , string?                                    contentType
        , Action<CapturedMultipartContent>?          extraBuildContent = null
        , Dictionary<string, string>?                headers           = null
        , bool                                       ignoreLogging     = false
        )
        => await _PostFile(urlPath, name, stream, fileName, contentType, extraBuildContent, headers, ignoreLogging);

    /// <summary>
    /// The JSON body is read after ExecuteRequest returns, so a deserialization failure here is
    /// outside the retry policies; in PostJson&lt;T&gt;, ReceiveJson runs inside the retried
    /// lambda.
    /// </summary>
    public async Task<T> PostFile<T>
        ( UrlPath                                    urlPath
        , string                                     name
        , Stream                                     stream
        , string?                                    fileName
        , string?                                    contentType
        , Action<CapturedMultipartContent>?          extraBuildContent = null
        , Dictionary<string, string>?                headers           = null
        , bool                                       ignoreLogging     = false
        )
        => await _PostFile(urlPath, name, stream, fileName, contentType, extraBuildContent, headers, ignoreLogging)
          .ReceiveJson<T>();

    public async Task<IFlurlResponse> Post
        ( UrlPath                      urlPath
        , Dictionary<string, string>?  headers       = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest(urlPath, static async request => await request.PostAsync(), headers, ignoreLogging);

    public async Task<IFlurlResponse> PostJson
        ( UrlPath                      urlPath
        , object?                      values
        , Dictionary<string, string>?  headers       = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest(urlPath, async request => await request.PostJsonAsync(values), headers, ignoreLogging);

    public async Task<T> PostJson<T>
        ( UrlPath                      urlPath
        , object?                      values
        , Dictionary<string, string>?  headers       = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest
             (urlPath, request => request.PostJsonAsync(values).ReceiveJson<T>(), headers, ignoreLogging);

    /// <summary>
    /// ExecuteRequest applies settings to each attempt's request; the Get, Post and Delete helpers
    /// pass none.
    /// </summary>
    public async Task<IFlurlResponse> PutJson
        ( UrlPath                      urlPath
        , object?                      values
        , Dictionary<string, string>?  headers       = null
        , JsonSerializerSettings?      settings      = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest(urlPath, async request => await request.PutJsonAsync(values), headers, settings, ignoreLogging);

    public async Task<T> PutJson<T>
        ( UrlPath                      urlPath
        , object?                      values
        , Dictionary<string, string>?  headers       = null
        , JsonSerializerSettings?      settings      = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest
             (urlPath, request => request.PutJsonAsync(values).ReceiveJson<T>(), headers, settings, ignoreLogging);

    public async Task<IFlurlResponse> PatchJson
        ( UrlPath                      urlPath
        , object?                      values
        , Dictionary<string, string>?  headers       = null
        , JsonSerializerSettings?      settings      = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest(urlPath, async request => await request.PatchJsonAsync(values), headers, settings, ignoreLogging);

    public async Task<T> PatchJson<T>
        ( UrlPath                      urlPath
        , object?                      values
        , Dictionary<string, string>?  headers       = null
        , JsonSerializerSettings?      settings      = null
        , bool                         ignoreLogging = false
        )
        => await ExecuteRequest
             (urlPath, request => request.PatchJsonAsync(values).ReceiveJson<T>(), headers, settings, ignoreLogging);

    public async Task<IFlurlResponse> Delete(UrlPath urlPath, Dictionary<string, string>? headers = null, bool ignoreLogging = false)
        => await ExecuteRequest(urlPath, async request => await request.DeleteAsync(), headers, ignoreLogging);

    #endregion

    #region private

    /// <summary>
    /// Builds a fresh request for one attempt from ServerUrl, the path segments and the query, then
    /// adds the timeout, the per-call headers and the bearer token from GetAccessToken without
    /// forcing a refresh.
    /// </summary>
    private async Task<IFlurlRequest> BuildRequest(UrlPath urlPath, Dictionary<string, string>? headers = null)
    {
        ArgumentNullException.ThrowIfNull(urlPath, nameof(urlPath));

        string? accessToken = await GetAccessToken();

        // Expands ["a","b"] give expand=a,b; with no expands the value passed is null rather than
        // an empty string.
        IFlurlRequest request =
            new Url(ServerUrl ?? "")
               .AppendPathSegments(urlPath.Segments)
               .SetQueryParams(urlPath.Query)
               .SetQueryParam("expand", urlPath.Expands.IsEmpty() ? null : string.Join(",", urlPath.Expands))
               .WithTimeout(Timeout ?? TimeSpan.FromSeconds(100))
               .WithHeaders(headers)
               .WithOAuthBearerToken(accessToken);

        return request;
    }

    /// <summary>
    /// Overload for calls that need no serializer settings; it forwards null settings.
    /// </summary>
    private async Task<TResult> ExecuteRequest<TResult>
        ( UrlPath                                     urlPath
        , Func<IFlurlRequest, Task<TResult>>          func
        , Dictionary<string, string>?                 headers       = null
        , bool                                        ignoreLogging = false
        )
        =>
        await ExecuteRequest<TResult>(urlPath, func, headers, null, ignoreLogging);

    private async Task<TResult> ExecuteRequest<TResult>
        ( UrlPath                                     urlPath
        , Func<IFlurlRequest, Task<TResult>>          func
        , Dictionary<string, string>?                 headers       = null
        , JsonSerializerSettings?                     settings      = null
        , bool                                        ignoreLogging = false
        )
    {
        // The closures below share these across attempts: the token policy's retry handler sets
        // isUnauthorized, and the next attempt compares its token with oldToken.
        bool   isUnauthorized = false;
        string? oldToken       = null;

        // You can set different policies here if, for instance, you need different timeouts for different calls.
        // `WaitAndRetryAsync` doesn't take `TimeSpan` like `TimeoutAsync` really, it takes a
        //      `Func<int, TimeSpan>`. In this case, it simply retries the same `TimeSpan` on each attempt
        AsyncRetryPolicy defaultPolicy = HttpUtil.GetDefaultPolicy();
        // Retries a 401 twice, so a call makes at most three token attempts; the handler only
        // raises the flag, and the refresh itself happens at the start of the next attempt.
        AsyncRetryPolicy retryTokenPolicy =
            Policy
               .Handle<FlurlHttpException>(r => r.StatusCode.IsStatusCode(HttpStatusCode.Unauthorized))
               .RetryAsync(2, (_, _) => isUnauthorized = true);
        // Retries a 429 three times, 5 seconds apart, so one call can wait 15 seconds before the
        // 429 reaches the outer policies.
        AsyncRetryPolicy retryRateLimitPolicy =
            Policy
               .Handle<FlurlHttpException>(r => r.StatusCode.IsStatusCode(HttpStatusCode.TooManyRequests))
               .WaitAndRetryAsync(3, _ => TimeSpan.FromSeconds(5));

        if (Throttle is not null) await Throttle.WaitAsync();

        // The wrap order puts defaultPolicy outermost and the rate-limit policy innermost, so each
        // token attempt can itself make up to four tries against 429s.
        TResult result = await Policy.WrapAsync(defaultPolicy, retryTokenPolicy, retryRateLimitPolicy)
                                     .ExecuteAsync(async () =>
                                                   {
                                                       // Rebuilt on every attempt so that a token refreshed
                                                       // by GetAccessToken is used and nothing from a
                                                       // failed attempt's request carries over.
                                                       IFlurlRequest request = await BuildRequest(urlPath, headers);

                                                       // BuildRequest already set the caller's headers;
                                                       // applying them again after DefaultHeaders keeps
                                                       // them last.
                                                       request.WithHeaders(DefaultHeaders).WithHeaders(headers);
                                                       if (ignoreLogging)
                                                           request.WithIgnoreLogging();

                                                       request.WithSerializerSettings(settings);

                                                       // Forces a refresh only when the token about to be
                                                       // sent is still the one that got the 401; if
                                                       // GetAccessToken already returned a different token,
                                                       // that token is used as it is.
                                                       if (isUnauthorized && request.GetBearerToken() == oldToken)
                                                       {
                                                           string? newToken = await GetAccessToken(true);
                                                           request.WithOAuthBearerToken(newToken);
                                                       }

                                                       // Used for retries
                                                       isUnauthorized = false;
                                                       // Records the token this attempt sends, for the
                                                       // comparison after a possible 401.
                                                       oldToken       = request.GetBearerToken();

                                                       return await func(request);
                                                   });

        return result;
    }

    /// <summary>
    /// The caller's stream is read to the end and disposed here, so the caller cannot reuse it
    /// after PostFile.
    /// </summary>
    private async Task<IFlurlResponse> _PostFile
        ( UrlPath                                urlPath
        , string                                 name
        , Stream                                 stream
        , string?                                fileName
        , string?                                contentType
        , Action<CapturedMultipartContent>?      extraBuildContent = null
        , Dictionary<string, string>?            headers           = null
        , bool                                   ignoreLogging     = false
        )
    {
        // We need to buffer the content right now since the stream WILL be disposed once the client
        // is disposed (once we exit this block) and `CapturedMultipartContent` is async.
        byte[] bytes = await stream.GetBytes();
        await stream.DisposeAsync();

        // PostMultipartAsync calls this on every attempt, and each call wraps the same bytes in a
        // new MemoryStream, so a retried upload starts again from the first byte;
        // extraBuildContent runs after the file part is added.
        void BuildModel(CapturedMultipartContent mp)
        {
            mp.AddFile(name, new MemoryStream(bytes), fileName, contentType);
            extraBuildContent?.Invoke(mp);
        }

        return await ExecuteRequest
                     (urlPath, request => request.PostMultipartAsync(BuildModel), headers, ignoreLogging);
    }

    #endregion

    #endregion
}
