using Flurl.Http;
using Flurl.Util;
using Polly;
using Polly.Retry;
using System.Net;

namespace Elbetra.Shared.Util.Http;

/// <summary>
/// Provides utilities for HTTP
/// </summary>
public static class HttpUtil
{
    /// <summary>
    /// Checks if the status code indicates transient failure
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public static bool ShouldRetry(int? code)
        => code.HasValue && ShouldRetry(code.Value);

    /// <summary>
    /// Checks if the status code indicates transient failure
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public static bool ShouldRetry(int code)
        => ShouldRetry((HttpStatusCode)code);

    /// <summary>
    /// Checks if the status code indicates transient failure
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public static bool ShouldRetry(HttpStatusCode code)
    => code switch
    {
        HttpStatusCode.RequestTimeout
        or HttpStatusCode.InternalServerError
        or HttpStatusCode.BadGateway
        or HttpStatusCode.ServiceUnavailable
        or HttpStatusCode.GatewayTimeout
            => true,
        _ => false
    };

    /// <summary>
    /// Extracts the file name from the response headers.
    /// </summary>
    /// <param name="resp">The HTTP response message from which to extract the Content-Disposition header and sanitize the file name.</param>
    /// <returns></returns>
    public static string? TryGetFileNameFromHeaders(HttpResponseMessage resp)
    {
        // A response with no Content-Disposition header yields null rather than an empty name, so
        // callers can tell "no name given" apart.
        var contentDisposition = resp.Content.Headers.ContentDisposition;
        if (contentDisposition is null) return null;
        // The RFC 5987 filename* form is preferred because it can carry non-ASCII names; the plain
        // filename is the fallback.
        var fileName = contentDisposition.FileNameStar ?? contentDisposition.FileName;
        var cleanFileName = fileName?.StripQuotes();
        // Each run of characters invalid in a file name becomes a single "_", so a header value
        // such as "a/b" is saved as "a_b".
        return cleanFileName != null
            ? string.Join("_", cleanFileName.Split(Path.GetInvalidFileNameChars()))
            : null;
    }

    /// <summary>
    /// Extracts the content type from the response headers.
    /// </summary>
    /// <param name="resp"></param>
    /// <returns></returns>
    public static string? TryGetContentTypeFromHeaders(HttpResponseMessage resp)
    {
        return resp.Content.Headers.ContentType?.MediaType;
    }

    /// <summary>
    /// Gets the last segment of the provided URL.
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static string GetLastPath(string url)
        => new Uri(url)
        .Segments
        .Last();

    /// <summary>
    /// Returns a configured retry policy with exponential back-off.
    /// </summary>
    /// <returns></returns>
    public static AsyncRetryPolicy GetDefaultPolicy()
    {
        // Only Flurl failures whose status passes ShouldRetry are retried; a null status (no
        // response, e.g. a network error) is not retried. Waits are 2^attempt seconds: 2, 4, 8,
        // 16, 32, so five retries add up to 62 seconds before the last failure is thrown.
        return Policy
            .Handle<FlurlHttpException>(r => ShouldRetry(r.StatusCode))
            .WaitAndRetryAsync(5, attempt => TimeSpan.FromSeconds(Math.Pow(2, attempt)));
    }

    /// <summary>
    /// Executes the given HTTP request with the retry policy.
    /// </summary>
    /// <typeparam name="TResult"></typeparam>
    /// <param name="func"></param>
    /// <returns></returns>
    public static Task<TResult> ExecuteWithRetryAsync<TResult>(Func<Task<TResult>> func)
    {
        // A new policy is built per call, so no retry state is shared between requests.
        return GetDefaultPolicy()
            .ExecuteAsync(func);
    }

    /// <summary>
    /// Retrieves a file stream and its associated file name from the provided URL.
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static async Task<(Stream, string?)> GetFile(string url)
    {
        // Checked here so a null url fails immediately instead of inside the retry policy.
        ArgumentNullException.ThrowIfNull(url);
        var response = await ExecuteWithRetryAsync(()
            => url.GetAsync(HttpCompletionOption.ResponseContentRead));
        // ResponseContentRead buffers the whole body before this returns, so the stream is read
        // from memory and retries cover the download as well as the headers.
        var file = await response.GetStreamAsync();
        var fileName = TryGetFileNameFromHeaders(response.ResponseMessage);
        return (file, fileName);
    }
}
