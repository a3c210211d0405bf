/*
 * Typed reads and guarded writes for dictionaries holding object values, with throwing, defaulting
 * and presence-checking variants.
 */
using System.Collections.Generic;

namespace Elbetra.Shared.Util.Extensions;

public static class DictionaryExtensions
{
	/// <summary>
	/// The dynamic cast converts at run time, so a boxed int can be read as long, where a direct
	/// unboxing cast would throw; a missing key throws KeyNotFoundException.
	/// </summary>
	public static T Get<T>(this Dictionary<object, object> instance, object key) => (T)(dynamic)instance[key];
	public static T Get<T>(this Dictionary<int, object> instance, int key) => (T)(dynamic)instance[key];
	public static T Get<T>(this Dictionary<string, object> instance, string key) => (T)(dynamic)instance[key];
	public static T? GetOrDefault<T>(this Dictionary<string, object> instance, string key)
	{
		// Uses an exact type test with no conversion, so a stored int read as long returns
		// default.
		if (instance.TryGetValue(key, out var value) && value is T typed) return typed;
		return default;
	}

	public static bool ValueNotNullOrEmpty(this Dictionary<string, object> instance, string key)
	{
		if(!instance.TryGetValue(key, out var value)) return false;
		// An empty string counts as no value, but a whitespace-only string counts as a value.
		if (value is string s && string.IsNullOrEmpty(s)) return false;
		if (value is null) return false;
		return true;
	}

	public static void AddIfValueNotNull(this Dictionary<string, object> instance, string key, object? value)
	{
		if (value is null) return;
		// Dictionary.Add throws if the key is already present.
		instance.Add(key, value);
	}
}
