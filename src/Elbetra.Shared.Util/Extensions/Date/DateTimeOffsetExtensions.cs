/*
 * Moves a DateTimeOffset back by whole days; negative days move it forward.
 */
namespace Elbetra.Shared.Util.Extensions.Date;

public static class DateTimeOffsetExtensions
{
    public static DateTimeOffset SubtractDays(this DateTimeOffset source, int days) => 
        source.Subtract(TimeSpan.FromDays(days));
}
