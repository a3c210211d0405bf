namespace Elbetra.Shared.Util.Http.Throttling;

/// <summary>
/// Controls the number of concurrent actions allowed, limiting requests when the limit is reached. Can be released when a slot is available again.
/// </summary>
public class ReleaseThrottler
{
    private readonly SemaphoreSlim _semaphore;
    /// <summary>
    /// One instance per key for the whole process, so every caller using the same key shares one
    /// concurrency limit.
    /// </summary>
    private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, ReleaseThrottler> _throttlers = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="ReleaseThrottler"/> class with the specified concurrency limit.
    /// </summary>
    /// <param name="maxConcurrentActions"></param>
    private ReleaseThrottler(int maxConcurrentActions)
    {
        // A limit below 1 would make every WaitAsync block forever.
        ArgumentOutOfRangeException.ThrowIfLessThan(
            value: maxConcurrentActions,
            other: 1,
            paramName: nameof(maxConcurrentActions));
        _semaphore = new SemaphoreSlim(maxConcurrentActions, maxConcurrentActions);
    }

    /// <summary>
    /// Returns the throttler instance for the provided key.
    /// </summary>
    /// <param name="key">Key of the throttler.</param>
    /// <param name="maxConcurrentActions">The limit of processes allowed running per key.</param>
    /// <returns></returns>
    public static ReleaseThrottler Get(string key, int maxConcurrentActions) =>
        _throttlers.GetOrAdd(key, new ReleaseThrottler(maxConcurrentActions));

    /// <summary>
    /// Waits the throttling before starting an action.
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task WaitAsync(CancellationToken cancellationToken = default)
    {
        // Each completed wait takes a slot that must be given back with exactly one Release; an
        // extra Release beyond the limit throws SemaphoreFullException.
        await _semaphore
            .WaitAsync(cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Call to release before doing an asynchronous operation such as IO requests.
    /// </summary>
    public void Release() => _semaphore.Release();
}
