/*
 * Wraps Newtonsoft.Json behind one shared settings object that stores dates as UTC and adds a
 * SafeEnumConverter. Flurl gets a serializer built on those settings, and the string helpers use
 * them too.
 */
using Flurl.Http.Configuration;
using Flurl.Http.Newtonsoft;
using Newtonsoft.Json;
using Elbetra.Shared.Util.Converters;

namespace Elbetra.Shared.Util.Common;

public class JsonSerializeOptions
{
	public Formatting Formatting { get; init; }
}

public static class JsonUtil
{
	private static readonly JsonSerializerSettings DefaultSettings = new()
	{
		DateTimeZoneHandling = DateTimeZoneHandling.Utc,
		Converters =
		{
			new SafeEnumConverter(),
		},
	};

	public static ISerializer DefaultSerializer(JsonSerializerSettings? settings = null)
	{
		settings ??= DefaultSettings;
		return new NewtonsoftJsonSerializer(settings);
	}

	public static string Serialize(object value) => Serialize(value, null);

	public static string SerializeFormatted(object value)
	{
		if (value is null)
			return string.Empty;

		var options = new JsonSerializeOptions { Formatting = Formatting.Indented };

		return Serialize(value, options);
	}

	/// <summary>
	/// A null value gives an empty string. When options are given, the defaults are copied so that
	/// the shared DefaultSettings instance is never changed.
	/// </summary>
	public static string Serialize(object value, JsonSerializeOptions? options)
	{
		if (value is null)
			return string.Empty;

		JsonSerializerSettings settings = DefaultSettings;

		if (options is not null)
			settings = new JsonSerializerSettings(DefaultSettings) { Formatting = options.Formatting };

		return JsonConvert.SerializeObject(value, settings);
	}

	/// <summary>
	/// Blank input throws. The null-forgiving operator hides that the JSON literal "null" still
	/// yields null.
	/// </summary>
	public static T Deserialize<T>(string value)
	{
		if (string.IsNullOrWhiteSpace(value))
			throw new ArgumentException("JSON string cannot be null or empty.", nameof(value));

		return JsonConvert.DeserializeObject<T>(value, DefaultSettings)!;
	}
}
