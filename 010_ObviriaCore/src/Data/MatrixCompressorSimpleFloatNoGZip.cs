/*
 * Writes the same four-bytes-per-float layout as MatrixCompressorSimpleFloat, in machine byte
 * order, straight to the stream with no compression or length prefix. Because the payload carries
 * no size, Decompress derives it from the grid size in the header and reads exactly that many
 * bytes. That also leaves the stream at the next matrix when several are stored back to back.
 */
using System;
using System.IO;


namespace Obviria.Core.Data
{
    public class MatrixCompressorSimpleFloatNoGZip : IMatrixCompressor
    {
        #region Static Properties

        public static MatrixCompressorSimpleFloatNoGZip Instance { get; private set; } = new MatrixCompressorSimpleFloatNoGZip();
#endregion Static Properties

        #region Instance Methods

        public void Compress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            byte[] buffer = new byte[matrixSize.Width * matrixSize.Height * 4];
            int k = 0;
            int height = matrixSize.Height;
            int width = matrixSize.Width;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    byte[] val = BitConverter.GetBytes(matrix[k]);
                    buffer[k * 4 + 0] = val[0];
                    buffer[k * 4 + 1] = val[1];
                    buffer[k * 4 + 2] = val[2];
                    buffer[k * 4 + 3] = val[3];
                    k++;
                }
            }

            // No length is written, so the reader relies on the header's grid size to know where
            // the payload ends.
            stream.Write(buffer, 0, buffer.Length);
        }

        public void Decompress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            // checked raises OverflowException rather than allocating a wrapped size; a 3 by 2
            // grid needs 24 bytes.
            int CompressedSize = checked(matrixSize.Width * matrixSize.Height * 4);
            byte[] buffer = new byte[CompressedSize];
            // A single Read may return fewer bytes than asked for; ReadExactly reads until the
            // buffer is full and throws at the end of the stream.
            stream.ReadExactly(buffer, 0, CompressedSize);
            byte[] src = new byte[4];
            int bufferIndex = 0;
            int matrixIndex = 0;
            int height = matrixSize.Height;
            int width = matrixSize.Width;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    src[0] = buffer[bufferIndex++];
                    src[1] = buffer[bufferIndex++];
                    src[2] = buffer[bufferIndex++];
                    src[3] = buffer[bufferIndex++];
                    float val = BitConverter.ToSingle(src, 0);
                    matrix[matrixIndex++] = val;
                }
            }
        }
#endregion Instance Methods
    }
}
