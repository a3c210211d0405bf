/*
 * Reads enum values the way StringEnumConverter does. When a read fails for any reason, it returns
 * the configured default, or null for a nullable enum target, and otherwise rethrows.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Elbetra.Shared.Util.Converters;

public class SafeEnumConverter(object? defaultValue = null) : StringEnumConverter
{
    private object? DefaultValue { get; } = defaultValue;

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        try
        {
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
        catch
        {
            // If an unknown value is encountered, set the default value
            if (DefaultValue != null) return DefaultValue;
            // A non-null default wins over null, even for nullable targets.
            if (Nullable.GetUnderlyingType(objectType) != null) return null;
            
            throw;
        }
    }
}
