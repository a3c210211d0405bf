using System.ComponentModel;
using System.Globalization;
using Elbetra.Shared.Util.Extensions;

namespace Elbetra.Shared.Util.Converters;

public class EnumTypeConverter<T> : TypeConverter where T : struct, Enum
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType) => sourceType == typeof(string);
    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        // The int branch is never reached through a TypeConverter that only claims strings; it
        // returns the member whose value is the int.
        if (value is int intValue && Enum.IsDefined(typeof(T), intValue))
            return Enum.ToObject(typeof(T), intValue);

        if (value is not string strValue || string.IsNullOrWhiteSpace(strValue))
            throw new ArgumentException($"Cannot convert from {value.GetType()} to {typeof(T)}.", nameof(value));
        
        if (Enum.TryParse(strValue, ignoreCase: true, out T result))
            return result;
        
        // Falls back to the EnumMember text. If no member matches, First throws
        // InvalidOperationException.
        return Enum.GetValues<T>().First(e => e.EnumMember()!.EqualsIgnoreCase(strValue));
    }
}
