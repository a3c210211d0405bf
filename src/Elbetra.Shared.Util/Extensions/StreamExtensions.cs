/*
 * Reads a readable stream into a byte array without disposing the stream.
 */
namespace Elbetra.Shared.Util.Extensions;

public static class StreamExtensions
{
    public static async Task<byte[]> GetBytes(this Stream stream)
    {
        if (stream == null)
            throw new ArgumentNullException(nameof(stream), "Stream cannot be null.");

        if (!stream.CanRead)
            throw new InvalidOperationException("Stream is not readable.");
        
        // A MemoryStream returns all its contents whatever its Position, while other streams are
        // copied from their current position to the end.
        if (stream is MemoryStream ms)
            return ms.ToArray();

        await using var memoryStream = new MemoryStream();
        await stream.CopyToAsync(memoryStream);
        return memoryStream.ToArray();
    }
}
