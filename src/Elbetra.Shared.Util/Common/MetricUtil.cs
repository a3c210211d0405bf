/*
 * Captures a UTC start time, a fresh execution id and an unstarted stopwatch.
 */
using System.Diagnostics;

namespace Elbetra.Shared.Util.Common;

public static class MetricUtil
{
	public static (DateTimeOffset StartedAt, Guid ExecutionId, Stopwatch Stopwatch) Start() => (DateTimeOffset.UtcNow, Guid.NewGuid(), new());
}
