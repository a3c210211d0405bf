/*
 * Gets an exception's text, preferring a Flurl exception's response body and falling back to
 * Message if that body is null or cannot be read.
 */
using Flurl.Http;

namespace Elbetra.Shared.Util.Extensions;

public static class ExceptionExtensions
{
    public static async Task<string> GetMessageSafe(this Exception source)
    {
        try
        {
            if (source is FlurlHttpException flurlException)
                return await flurlException.GetResponseStringAsync() ?? source.Message;
            
            return source.Message;
        }
        catch (Exception)
        {
            return source.Message;
        }
    }
}
