/*
 * Checks two throttlers: one admits a set number of waits per time window, the other holds each
 * wait past its limit until Release is called.
 */
using System.Diagnostics;
using Elbetra.Shared.Util.Http.Throttling;

namespace Elbetra.Shared.Tests.Util;

public class ThrottlerTests
{
    [Fact]
    public async Task TimeThrottler_LetsNActionsThroughPerTimeSpan()
    {
        var throttler = TimeThrottler.Get(Guid.NewGuid().ToString(), 2, TimeSpan.FromMilliseconds(500));
        var sw = Stopwatch.StartNew();

        await throttler.WaitAsync();
        await throttler.WaitAsync();
        // Both waits fit the limit of 2, so they should return well before the 500 ms window ends.
        Assert.True(sw.ElapsedMilliseconds < 400);
        await throttler.WaitAsync();

        // The third wait must block until the window passes; 450 allows for timer slack.
        Assert.True(sw.ElapsedMilliseconds >= 450);
    }

    [Fact]
    public async Task ReleaseThrottler_WaitsForARelease()
    {
        var throttler = ReleaseThrottler.Get(Guid.NewGuid().ToString(), 1);
        await throttler.WaitAsync();

        var second = throttler.WaitAsync();
        await Task.Delay(100);
        Assert.False(second.IsCompleted);

        throttler.Release();
        // The one-second timeout fails the test instead of hanging if Release does not free the
        // waiter.
        await second.WaitAsync(TimeSpan.FromSeconds(1));
    }
}
