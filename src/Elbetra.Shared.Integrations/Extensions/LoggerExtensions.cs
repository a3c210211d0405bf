/*
 * Adds ILogger helpers: one logs an exception with an error code serialized to JSON, and the other
 * logs progress through a list as a window of up to 100 items.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Elbetra.Shared.Util.Common;

namespace Elbetra.Shared.Integrations.Extensions;

public static class LoggerExtensions
{
    public static void LogErrorCode(this ILogger logger, Exception exception, ErrorCode errorCode)
        => logger.LogError(exception, "{Json}", JsonUtil.DefaultSerializer().Serialize(errorCode));

    public static void LogProgressIf(this ILogger logger, bool condition, string baseMessage, int index, int count)
    {
        // A count of zero is skipped, which also avoids dividing by zero; index 200 with count 250
        // logs "200-250 of 250 (100.00 %)".
        if (condition && count != 0)
            logger.LogInformation("{BaseMessage} {ProgressMessage}", baseMessage,
                $"{index}-{Math.Min(index + 100, count)} of {count} ({Decimal.Divide(Math.Min(index + 100, count), count) * 100:#.00} %)");
    }
}
