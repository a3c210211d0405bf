using Elbetra.Shared.Util.Common;

namespace Elbetra.Shared.Util.Cache;

/// <summary>
/// One JSON file per key in a folder under the system's temporary directory.
/// </summary>
public static class LocalCacheUtil
{
	private static string CacheDir => Path.Combine(Path.GetTempPath(), "elbetra-cache");

	private static string GetPath(string key) => Path.Combine(CacheDir, $"{key}.json");

	/// <summary>
	/// The wrapper holds no value when nothing is stored for the key.
	/// </summary>
	public static NullableWrapper<T> ReadJson<T>(string key)
	{
		var path = GetPath(key);
		return new NullableWrapper<T>(File.Exists(path) ? JsonUtil.Deserialize<T>(File.ReadAllText(path)) : default);
	}

	public static void WriteJson<T>(string key, T value)
	{
		Directory.CreateDirectory(CacheDir);
		File.WriteAllText(GetPath(key), JsonUtil.Serialize(value!));
	}
}
