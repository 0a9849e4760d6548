/*
 * Gzips a byte array behind a four-byte length prefix and reverses the process, using the prefix
 * to size the output buffer.
 */
using System;
using System.IO;

namespace Cat.Desktop.SDK.Services;

public class CompressionService : ICompressionService
{
    public byte[] Compress(byte[] data)
    {
        using var memoryStream = new MemoryStream();

        var sizeBytes = BitConverter.GetBytes(data.Length);
        // BitConverter writes in machine byte order, so both ends must share that order.
        memoryStream.Write(sizeBytes, 0, 4);

        // The gzip stream must be disposed before ToArray so that its final block and trailer
        // reach memoryStream.
        using (var gzipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionMode.Compress))
        {
            gzipStream.Write(data, 0, data.Length);
            gzipStream.Flush();
        }

        return memoryStream.ToArray();
    }

    public byte[] Decompress(byte[] data)
    {
        using var memoryStream = new MemoryStream(data);

        var sizeBytes = new byte[4];
        memoryStream.Read(sizeBytes, 0, 4);
        var originalSize = BitConverter.ToInt32(sizeBytes, 0);

        using var gzipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionMode.Decompress);
        var result = new byte[originalSize];
        var totalRead = 0;
        // Reads loop because one Read may return fewer bytes than asked; if the stream ends early,
        // the rest of result stays zero.
        while (totalRead < originalSize)
        {
            var read = gzipStream.Read(result, totalRead, originalSize - totalRead);
            if (read == 0)
            {
                break;
            }
            totalRead += read;
        }
        return result;
    }
}
