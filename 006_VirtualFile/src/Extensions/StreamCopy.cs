/*
 * Asynchronously copies at most a given number of bytes from one stream to another, in chunks no
 * larger than the buffer size.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VirtualFile.Utils;

namespace VirtualFile.Extensions
{
    public static class StreamCopy
    {
        public static async Task CopyToAsync(this Stream source, Stream destination, int bufferSize, long count)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (destination == null)
                throw new ArgumentNullException("destination");
            if (count <= 0)
                return;

            var buffer = new byte[bufferSize];
            int bytesRead = 0;

            // Each read asks for the smaller of the buffer size and the bytes still owed. With
            // count 10 and bufferSize 4, the reads request 4, 4, then 2. A zero-byte read at the
            // end of the source stops early.
            while ((bytesRead = await source.ReadAsync(buffer, 0, bufferSize > count ? (int)count : bufferSize))>0)
            {
                await destination.WriteAsync(buffer, 0, bytesRead);
                count = count > bytesRead ? count - bytesRead : 0;
                if(count == 0)
                {
                    break;
                }
            }
        }
    }
}
