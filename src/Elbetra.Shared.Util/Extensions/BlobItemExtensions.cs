/*
 * Reads a release version and a prerelease flag from a listed blob, looking up the same key first
 * in its index tags and then in its metadata. A tag value wins over a metadata value, and a
 * missing or unparsable value gives null or false rather than an exception.
 */
using System;
using Azure.Storage.Blobs.Models;
using JetBrains.Annotations;

namespace Elbetra.Shared.Util.Extensions;

[PublicAPI]
public static class BlobItemExtensions
{
	private const string ReleaseVersionPropertyName = "ReleaseVersion";
	private const string PrereleaseVersionPropertyName = "Prerelease";

	public static Version? GetReleaseVersion(this BlobItem source)
	{
		var tagsString = source.Tags?.TryGetValue(ReleaseVersionPropertyName, out var tagsVersion) ?? false
			? tagsVersion
			: null;

		var metadataString = source.Metadata?.TryGetValue(ReleaseVersionPropertyName, out var metadataVersion) ?? false
			? metadataVersion
			: null;

		var versionString = tagsString ?? metadataString;
		// Version.TryParse needs at least major and minor, so "1.4.2" gives 1.4.2 while "1" or
		// "v1.4" give null, as does a null string when neither source has the key.
		return Version.TryParse(versionString, out var version) ? version : null;
	}

	public static bool IsPrerelease(this BlobItem source)
	{
		var tagsString = source.Tags?.TryGetValue(PrereleaseVersionPropertyName, out var tagsVersion) ?? false
			? tagsVersion
			: null;

		var metadataString = source.Metadata?.TryGetValue(PrereleaseVersionPropertyName, out var metadataVersion) ?? false
			? metadataVersion
			: null;

		var versionString = tagsString ?? metadataString;
		// bool.TryParse ignores case, so "True" or "false" parse; any other text, or no value at
		// all, counts as not prerelease.
		return bool.TryParse(versionString, out var isPrerelease) && isPrerelease;
	}
}
