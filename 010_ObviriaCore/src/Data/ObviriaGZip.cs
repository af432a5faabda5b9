/*
 * Frames a gzip stream with two 8-byte counts, the compressed size and the uncompressed size,
 * written with BitConverter in machine byte order. Compress reserves the 16 bytes, compresses,
 * then seeks back to fill them in, so the output stream must be seekable. Decompress uses the
 * compressed size to put the input position exactly after the block, so callers can read whatever
 * follows. The string overload and DecompresstoString use UTF-16.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Obviria.Core.Data
{
    public static class ObviriaGZip
    {
        #region Static Methods

        public static void Compress(byte[] bytes, Stream fileOutput)
        {
            // Sixteen zero bytes reserve room for the two counts, which are known only after
            // compressing.
            long positionPreInit = fileOutput.Position;
            byte[] buffer = new byte[8];
            fileOutput.Write(buffer, 0, buffer.Length); //initialize, will be set at the end
            fileOutput.Write(buffer, 0, buffer.Length); //initialize, will be set at the end
            long positionPostInit = fileOutput.Position;
            // leaveOpen keeps fileOutput open. Disposing the GZipStream at the end of the using
            // block writes the gzip trailer, so the end position is measured only after it.
            using (var zipStream = new GZipStream(fileOutput, CompressionLevel.Fastest, true))
            {
                zipStream.Write(bytes, 0, bytes.Length);
                zipStream.Flush();
            }
            long positionPostCompress = fileOutput.Position;
            long byteCount = positionPostCompress - positionPostInit;
            // Seek back to fill in the counts, then return to the end of the block so the next
            // write follows it.
            fileOutput.Position = positionPreInit;
            buffer = System.BitConverter.GetBytes(byteCount);
            fileOutput.Write(buffer, 0, buffer.Length);
            buffer = System.BitConverter.GetBytes((long)bytes.Length);
            fileOutput.Write(buffer, 0, buffer.Length);
            fileOutput.Flush();
            fileOutput.Position = positionPostCompress;
        }

        public static void Compress(string str, Stream fileOutput)
        {
            Compress(Encoding.Unicode.GetBytes(str), fileOutput);
        }

        public static byte[] Decompress(Stream input)
        {
            var outStream = new MemoryStream();

            byte[] buffer = new byte[8];
            if (input.Read(buffer, 0, 8) != 8)
                throw new Exception();
            long byteCountCompressed = System.BitConverter.ToInt64(buffer, 0);
            if (input.Read(buffer, 0, 8) != 8)
                throw new Exception();
            long byteCountDecompressed = System.BitConverter.ToInt64(buffer, 0);
            if (byteCountCompressed < 0 || byteCountDecompressed < 0)
                throw new Exception();
            long startPosition = input.Position;

            // GZipStream may read ahead from input past the end of the compressed block; the
            // position reset after the loop undoes that.
            using (var zipStream = new GZipStream(input, CompressionMode.Decompress, true))
            {
                int bufferSize = 1000;
                var buff = new byte[bufferSize];

                while (true)
                {
                    var nRead = zipStream.Read(buff, 0, bufferSize);

                    if (nRead == 0)
                    {
                        break;
                    }

                    // Output larger than the recorded uncompressed size throws instead of growing
                    // without bound.
                    if (outStream.Length + nRead > byteCountDecompressed)
                        throw new Exception();

                    outStream.Write(buff, 0, nRead);
                }
            }
            outStream.Flush();
            // Example: a block whose counts start at 100 has startPosition 116, and with a
            // compressed size of 400 the input ends up at 516, ready for the next header or
            // payload.
            input.Position = startPosition + byteCountCompressed;
            return outStream.ToArray();
        }

        public static string DecompresstoString(Stream input)
        {
            var bytes = Decompress(input);
            return Encoding.Unicode.GetString(bytes);
        }
#endregion Static Methods
    }
}
