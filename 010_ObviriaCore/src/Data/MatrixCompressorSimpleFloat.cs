/*
 * Stores each float as its four BitConverter bytes, in machine byte order and row-major cell
 * order, and passes the whole buffer through ObviriaGZip; Decompress reverses this. Reading on a
 * machine with the other byte order would scramble the values.
 */
using System;
using System.IO;

namespace Obviria.Core.Data
{
    public class MatrixCompressorSimpleFloat : IMatrixCompressor
    {
        #region Static Properties

        public static MatrixCompressorSimpleFloat Instance { get; private set; } = new MatrixCompressorSimpleFloat();
#endregion Static Properties

        #region Instance Methods

        public void Compress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            // Four bytes per cell, so a 3 by 2 grid gives 24 bytes before compression. k walks the
            // matrix row by row, so it must hold at least width*height values.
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

            ObviriaGZip.Compress(buffer, stream);

        }

        public void Decompress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            // ObviriaGZip leaves the stream just after this block, so a following matrix can be
            // read.
            byte[] buffer = ObviriaGZip.Decompress(stream);
            byte[] src = new byte[4];
            int bufferIndex = 0;
            int matrixIndex = 0;
            int height = matrixSize.Height;
            int width = matrixSize.Width
                ;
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
