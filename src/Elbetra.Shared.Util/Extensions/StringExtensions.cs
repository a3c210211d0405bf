/*
 * Ordinal case-insensitive comparisons, containment tests, splitting that handles null, blank
 * checks and UTF-8 Base64 encoding for strings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Elbetra.Shared.Util.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// A null value gives false, but a null source throws.
    /// </summary>
    public static bool EqualsIgnoreCase(this string source, string? value)
    {
        ArgumentNullException.ThrowIfNull(source);
        return value is not null && source.Equals(value, StringComparison.OrdinalIgnoreCase);
    }

    public static bool AnyEqualsIgnoreCase(this string source, params string[] values)
    {
        ArgumentNullException.ThrowIfNull(source);
        // An empty values array gives false, and null entries never match.
        return values.Any(value => source.Equals(value, StringComparison.OrdinalIgnoreCase));
    }

    public static bool ContainsAny(this string source, params char[] values)
    {
        ArgumentNullException.ThrowIfNull(source);
        return values.Any(source.Contains);
    }
    
    /// <summary>
    /// Matching is ordinal and case-sensitive, and an empty string in values always matches.
    /// </summary>
    public static bool ContainsAny(this string source, params string[] values)
    {
        ArgumentNullException.ThrowIfNull(source);
        return values.Any(source.Contains);
    }

    /// <summary>
    /// Null gives an empty list, while "" gives a list holding one empty string.
    /// </summary>
    public static List<string> SafeSplitToList(this string? source, string delimiter) => 
        source?.Split(delimiter).ToList() ?? [];

    public static bool IsNotBlank([NotNullWhen(true)] this string? source) => !source.IsBlank();

    /// <summary>
    /// Null, empty and whitespace-only text all count as blank; for example, " \t" is blank.
    /// </summary>
    public static bool IsBlank([NotNullWhen(false)] this string? source) => source switch
    {
        null => true,
        _ when string.IsNullOrEmpty(source) => true,
        _ when string.IsNullOrWhiteSpace(source) => true,
        _ => source.Trim().Length == 0
    };

    public static string ToBase64(this string source)
    {
        ArgumentNullException.ThrowIfNull(source);
        var plainTextBytes = Encoding.UTF8.GetBytes(source);
        return Convert.ToBase64String(plainTextBytes);
    }

    public static bool IsNullOrEmpty([NotNullWhen(false)] this string? str) => string.IsNullOrEmpty(str);
}
