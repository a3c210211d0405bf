/*
 * Deletes a file after resetting its attributes, so read-only files can be removed.
 */
namespace Elbetra.Shared.Util.Extensions;

public static class FileExtensions
{
    public static void SetNormalAndDelete(this FileInfo source)
    {
        File.SetAttributes(source.FullName, FileAttributes.Normal);
        source.Delete();
    }
}
