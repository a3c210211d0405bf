/*
 * Turns a string into an enum member, trying a case-insensitive name or number first and then an
 * exact EnumMember value.
 */
using Elbetra.Shared.Util.Extensions;

namespace Elbetra.Shared.Util.Common;

public static class EnumUtil
{
    public static TEnum ParseEnum<TEnum>(string value) where TEnum : struct, Enum
    {
        if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException("Value cannot be null or empty.", nameof(value));

        if (Enum.TryParse(value, ignoreCase: true, out TEnum result)) return result;
        // First throws when no member's EnumMember value matches.
        return Enum.GetValues<TEnum>()
            .First(e => e.EnumMember() == value);
    }
}
