/*
 * Wraps IConfiguration lookups keyed by AppConfig in three forms: GetConf throws when the value is
 * null, GetConfOrDefault returns whatever GetValue gives, and TryGetConf reports whether that
 * value was non-null. The string overloads just fix T to string, and IsDevelopment builds on the
 * throwing form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Elbetra.Shared.Util.Config;

namespace Elbetra.Shared.Util.Extensions;

[PublicAPI]
public static class ConfigurationExtensions
{
	public static T GetConf<T>(this IConfiguration config, AppConfig key)
	{
		var value = config.GetValue<T>(key);
		return value is not null ? value : throw new Exception($"Configuration value for {key} is null");
	}

	public static string GetConf(this IConfiguration config, AppConfig key) => config.GetConf<string>(key);
	public static T? GetConfOrDefault<T>(this IConfiguration config, AppConfig key) => config.GetValue<T>(key);
	public static string? GetConfOrDefault(this IConfiguration config, AppConfig key) => config.GetConfOrDefault<string>(key);

	public static bool TryGetConf<T>(this IConfiguration config, AppConfig key, [NotNullWhen(true)]out T? value)
	{
		value = config.GetConfOrDefault<T>(key);
		return value is not null;
	}

	public static bool TryGetConf(this IConfiguration config, AppConfig key, [NotNullWhen(true)] out string? value)
		=> config.TryGetConf<string>(key, out value);

	public static IConfigurationSection GetConfSection(this IConfiguration config, AppConfig key)
		=> config.GetSection(key);

	/// <summary>
	/// First binds the section as a list of child entries; when that yields null, it reads the
	/// section's own value and hands it to SafeSplitToList with a comma separator, so both an array
	/// section and a single "a,b" value are accepted.
	/// </summary>
	public static List<string> GetConfList(this IConfiguration config, AppConfig key)
		=> config.GetSection(key).Get<List<string>>()
		?? config.GetSection(key).Get<string>().SafeSplitToList(",");

	/// <summary>
	/// Throws through GetConf if Environment is not set; otherwise the string comparison is exact
	/// and case-sensitive against "Development".
	/// </summary>
	public static bool IsDevelopment(this IConfiguration config) => config.GetConf(AppConfig.Environment) == Environments.Development;
}
