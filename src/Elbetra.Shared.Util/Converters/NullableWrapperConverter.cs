/*
 * Writes a NullableWrapper<T> as its bare inner value, or JSON null when the wrapper is null or
 * has no value, and reads any JSON value back into a new wrapper.
 */
using System;
using Elbetra.Shared.Util.Common;
using Newtonsoft.Json;

namespace Elbetra.Shared.Util.Converters;

public class NullableWrapperConverter<T> : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        //value matches value type "NullableWrapper<>", is an object
        NullableWrapper<T>? wrapped = value as NullableWrapper<T>;
        object? actual = wrapped?.HasValue == true ? wrapped.Value : null;
        serializer.Serialize(writer, actual);
    }
    public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        T? actual = serializer.Deserialize<T?>(reader);
        return new NullableWrapper<T>(actual);
    }
    /// <summary>
    /// Accepts every closed NullableWrapper&lt;&gt;, whatever its type argument, not only
    /// NullableWrapper&lt;T&gt;.
    /// </summary>
    public override bool CanConvert(Type objectType) => objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(NullableWrapper<>);
}
