/*
 * Date helpers for inclusive range checks, month ends, past and future tests, day lists, day
 * counts and DateOnly conversion.
 */
namespace Elbetra.Shared.Util.Extensions.Date;

public static class DateTimeExtensions
{
    /// <summary>
    /// Both ends are inclusive.
    /// </summary>
    public static bool IsBetweenTwoDates(this DateTime dt, DateTime start, DateTime end) => 
        dt >= start && dt <= end;
    /// <summary>
    /// Parses with the current culture; text that cannot be parsed throws FormatException.
    /// </summary>
    public static bool IsBetweenTwoDates(this DateTime dt, string start, string end) => 
        IsBetweenTwoDates(dt, DateTime.Parse(start), DateTime.Parse(end));

    public static bool IsLastDayOfMonth(this DateTime date) => date.Day == DateTime.DaysInMonth(date.Year, date.Month);
	public static bool IsInFuture(this DateTime date) => date > DateTime.UtcNow;
	public static bool IsInPast(this DateTime date) => date < DateTime.UtcNow;

	public static int DaysInMonth(this DateTime date) => DateTime.DaysInMonth(date.Year, date.Month);
	public static IEnumerable<DateTime> DatesBetween(this DateTime from, DateTime to) {
		// Times are ignored and the end date is excluded; for example, Jan 1 to Jan 3 yields Jan 1
		// and Jan 2.
		for (var date = from.Date; date.Date < to.Date; date = date.AddDays(1)) yield return date;
	}

    /// <summary>
    /// Truncates toward zero: 36 hours gives 1.
    /// </summary>
    public static int DaysBetween(this DateTime from, DateTime to) => (int)(to - from).TotalDays;

    /// <summary>
    /// A null value becomes today's local date.
    /// </summary>
    public static DateOnly ToNullableDateOnly(this DateTime? datetime) => DateOnly.FromDateTime(datetime ?? DateTime.Today);
    public static DateOnly ToNullableDateOnly(this DateTime datetime) => DateOnly.FromDateTime(datetime);
}
