/*
 * Copies one stream into another through a single reused buffer, reporting the running byte total
 * after each read and returning it at the end. The shorter overloads supply a 4096-byte buffer
 * and/or a no-op callback and forward to the full overload.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

public static class StreamExtensions
{
    const int DefaultBufferSize = 4096;  // Same as FileStream in .NET 4

    public static long CopyTo(this Stream source, Stream destination)
    {
        return CopyTo(source, destination, DefaultBufferSize, _ => { });
    }

    public static long CopyTo(this Stream source, Stream destination, int bufferSize)
    {
        return CopyTo(source, destination, bufferSize, _ => { });
    }

    public static long CopyTo(this Stream source, Stream destination, Action<long> reportProgress)
    {
        return CopyTo(source, destination, DefaultBufferSize, reportProgress);
    }

    /// <summary>
    /// Reads until Read returns 0, so a source already at its end copies nothing and returns 0. For
    /// example, 10000 bytes read in full 4096-byte chunks report 4096, 8192 and 10000, each before
    /// its chunk is written.
    /// </summary>
    public static long CopyTo(this Stream source, Stream destination, int bufferSize, Action<long> reportProgress)
    {
        if (source == null)
        {
            throw new ArgumentNullException("source");
        }
        if (destination == null)
        {
            throw new ArgumentNullException("destination");
        }
        if (reportProgress == null)
        {
            throw new ArgumentNullException("reportProgress");
        }

        var buffer = new byte[bufferSize];
        long totalBytesCopied = 0;
        int bytesRead = source.Read(buffer, 0, buffer.Length);
        while (bytesRead > 0)
        {
            totalBytesCopied += bytesRead;
            reportProgress(totalBytesCopied);
            destination.Write(buffer, 0, bytesRead);
            bytesRead = source.Read(buffer, 0, buffer.Length);
            
        }
        destination.Flush();
        return totalBytesCopied;
    }
}
