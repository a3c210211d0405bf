/*
 * Moves, copies, zips and deletes directory trees. Optional predicates choose which subdirectories
 * or files take part. Zip relies on Copy to build a filtered temporary copy and on DeleteDirectory
 * to remove that copy afterwards.
 */
using Elbetra.Shared.Util.Extensions;

namespace Elbetra.Shared.Util.Common;

public class FileUtil
{
	/// <summary>
	/// Moves only the top-level files, plus the subdirectories that pass dirFilter. An existing
	/// target file is deleted first, and an existing target subdirectory is deleted with all its
	/// contents, so the source replaces it rather than merging into it. Subdirectories the filter
	/// rejects stay in sourceDir.
	/// </summary>
	public static void MoveAndOverwrite(string sourceDir, string targetDir, Predicate<string>? dirFilter = null)
	{
		Directory.GetFiles(sourceDir)
			.ForEach(file =>
			{
				string destFile = Path.Combine(targetDir, new FileInfo(file).Name);

				if (File.Exists(destFile))
					File.Delete(destFile);

				File.Move(file, destFile);
			});

		Directory.GetDirectories(sourceDir)
			.Where(dir => dirFilter == null || dirFilter(dir))
			.ForEach(dir =>
			{
				string destDir = Path.Combine(targetDir, new DirectoryInfo(dir).Name);

				if (Directory.Exists(destDir))
					Directory.Delete(destDir, recursive: true);

				Directory.Move(dir, destDir);
			});
	}

	public static string Zip(string sourcePath, string targetDir, string? fileName = null, Predicate<string>? dirFilter = null)
	{
		Directory.CreateDirectory(targetDir);
		// Without a name, the archive is called after today's local date plus a new GUID, so
		// repeated calls don't collide.
		string targetFile = Path.Combine(targetDir, fileName ?? $"{DateTimeOffset.Now:yyyy-MM-dd}_{Guid.NewGuid()}.zip");

		// With a filter, what Copy keeps is zipped from a temporary folder that is removed afterwards.
		string zipSource = dirFilter is null ? sourcePath : Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		if (dirFilter is not null)
			Copy(sourcePath, zipSource, dirFilter);

		System.IO.Compression.ZipFile.CreateFromDirectory(zipSource, targetFile);

		if (dirFilter is not null)
			DeleteDirectory(zipSource);

		return targetFile;
	}

	/// <summary>
	/// The filter is also tested on sourceDir itself and on every level of the recursion. A
	/// rejected directory is skipped with its whole subtree and nothing is created for it.
	/// </summary>
	public static void Copy(string sourceDir, string destDirName, Predicate<string>? dirFilter = null)
	{
		if (dirFilter is not null && !dirFilter(sourceDir))
			return;

		DirectoryInfo dir = new(sourceDir);
		if (!dir.Exists)
			throw new DirectoryNotFoundException("Source directory could not be found: " + sourceDir);

		Directory.CreateDirectory(destDirName);

		foreach (FileInfo file in dir.GetFiles())
		{
			string destPath = Path.Combine(destDirName, file.Name);
			// With overwrite set to false, CopyTo throws if the destination file already exists.
			file.CopyTo(destPath, false);
		}

		foreach (DirectoryInfo subDir in dir.GetDirectories())
		{
			string destPath = Path.Combine(destDirName, subDir.Name);
			Copy(subDir.FullName, destPath, dirFilter);
		}
	}

	/// <summary>
	/// Affects only files directly inside sourceDir. A missing directory is a silent no-op.
	/// </summary>
	public static void DeleteFiles(string sourceDir, Predicate<FileInfo>? fileFilter = null)
	{
		if (!Directory.Exists(sourceDir))
			return;

		Directory.GetFiles(sourceDir)
			.Select(file => new FileInfo(file))
			.Where(file => fileFilter is null || fileFilter(file))
			.ForEach(file => file.SetNormalAndDelete());
	}

	/// <summary>
	/// With a dirFilter, only matching subdirectories are removed, and sourceDir stays in place.
	/// Without one, the final recursive delete also removes the root and any files that fileFilter
	/// skipped.
	/// </summary>
	public static void DeleteDirectory(string sourceDir, Predicate<DirectoryInfo>? dirFilter = null, Predicate<FileInfo>? fileFilter = null)
	{
		if (!Directory.Exists(sourceDir))
			return;

		Directory.GetFiles(sourceDir)
			.Select(file => new FileInfo(file))
			.Where(file => fileFilter is null || fileFilter(file))
			.ForEach(file => file.SetNormalAndDelete());

		Directory.GetDirectories(sourceDir)
			.Select(dir => new DirectoryInfo(dir))
			.Where(dir => dirFilter is null || dirFilter(dir))
			.ForEach(dir => dir.Delete(recursive: true));

		if (dirFilter is null)
			Directory.Delete(sourceDir, recursive: true);
	}

	/// <summary>
	/// Any exception is swallowed and reported as false. No file filter is passed on.
	/// </summary>
	public static bool TryDeleteDirectory(string sourceDir, Predicate<DirectoryInfo>? dirFilter = null)
	{
		try
		{
			DeleteDirectory(sourceDir, dirFilter);
			return true;
		}
		catch
		{
			return false;
		}
	}
}
