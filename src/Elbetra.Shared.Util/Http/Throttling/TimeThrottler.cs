namespace Elbetra.Shared.Util.Http.Throttling;

/// <summary>
/// A utility for controlling the number of allowed actions within a specified time period.
/// </summary>
public class TimeThrottler
{
    private readonly SemaphoreSlim _semaphore;
    private readonly TimeSpan _time;
    /// <summary>
    /// Shared per key across the process, so all callers with the same key share one rate budget.
    /// </summary>
    private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, TimeThrottler> _throttlers = new();

    private TimeThrottler(int actionsPerTime, TimeSpan time)
    {
        ArgumentOutOfRangeException.ThrowIfLessThan(
            value: actionsPerTime,
            other: 1,
            paramName: nameof(actionsPerTime));

        // Task.Delay accepts at most int.MaxValue milliseconds, so larger spans are rejected here
        // instead of failing later in ScheduleRelease.
        if (time < TimeSpan.Zero || time.TotalMilliseconds > int.MaxValue)
            throw new ArgumentOutOfRangeException(nameof(time));

        // With 5 actions per 10 seconds, the sixth caller waits until 10 seconds after the first
        // one acquired its slot.
        _semaphore = new SemaphoreSlim(actionsPerTime, actionsPerTime);
        _time = time;
    }

    /// <summary>
    /// Returns the throttler instance for the provided key.
    /// </summary>
    /// <param name="key">Key of the throttler.</param>
    /// <param name="actionsPerTime">The limit of processes allowed running per key.</param>
    /// <param name="time">The time after which the process is allowed to run again.</param>
    /// <returns></returns>
    public static TimeThrottler Get(string key, int actionsPerTime, TimeSpan time) =>
        _throttlers.GetOrAdd(key, new TimeThrottler(actionsPerTime, time));

    /// <summary>
    /// Waits the throttling before starting the action.
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task WaitAsync(CancellationToken cancellationToken = default)
    {
        await _semaphore
            .WaitAsync(cancellationToken)
            .ConfigureAwait(false);
        // Deliberately not awaited, so the caller proceeds at once while its slot is returned
        // after _time; callers never release slots themselves.
        _ = ScheduleRelease();
    }

    // Releases the slot once the configured time has passed, otherwise the queue would never release.
    private async Task ScheduleRelease()
    {
        try
        {
            await Task.Delay(_time).ConfigureAwait(false);
        }
        finally
        {
            // Runs in finally so the slot is returned even if the delay faults, otherwise capacity
            // would shrink permanently.
            _semaphore.Release();
        }
    }
}
