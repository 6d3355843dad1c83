/*
 * Copies a readable stream into a file in buffer-sized chunks, 60 KB by default.
 */
using System;
using System.IO;

namespace SELDANOR.Common
{
    public static class FileDownloader
    {
        public static void DownloadFile(string fileDestinationPath, Stream stream, int bufferSize = 60 * 1024)
        {
            if (string.IsNullOrWhiteSpace(fileDestinationPath))
                throw new ArgumentNullException(nameof(fileDestinationPath));

            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            
            // FileMode.Create replaces any existing file. Reading starts at the stream's current
            // position, and the input stream is not disposed here.
            using (FileStream outStream = new FileStream(fileDestinationPath, FileMode.Create))
            {
                byte[] buffer = new byte[bufferSize];
                int bytesRead;

                // Read returning 0 marks the end of the stream; shorter reads write only the bytes
                // received.
                while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    outStream.Write(buffer, 0, bytesRead);
                }
            }
        }
    }
}
