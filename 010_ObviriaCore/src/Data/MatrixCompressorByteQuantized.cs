/*
 * Stores a matrix as one byte per cell. The minimum and maximum of the non-NoData values are
 * written as two floats, each cell is mapped linearly onto 0–254 with 255 marking NoData, and the
 * bytes go through ObviriaGZip. Decompress reads the two floats and maps each byte back onto the
 * same range.
 */
using System;
using System.IO;

namespace Obviria.Core.Data
{
    public class MatrixCompressorByteQuantized : IMatrixCompressor
    {
        #region Instance Methods

        public void Compress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            int num = matrixSize.Width * matrixSize.Height;
            float noData = DataMatrix.NoData;
            // NoData cells are skipped, so minimum and maximum span only real values.
            float minimum = 999999;
            float maximum = -999999;

            for (int i = 0; i < num; i++)
            {
                float val = matrix[i];
                if (val != noData)
                {
                    if (val < minimum)
                        minimum = val;
                    if (val > maximum)
                        maximum = val;
                }
            }

            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(minimum);
            bw.Write(maximum);
            float range = maximum - minimum;
            
            byte[] quantized = new byte[num];
            for (int i = 0; i < num; i++)
            {
                float val = matrix[i];
                byte b;
                if (val == noData)
                {
                    b = 255;
                }
                else
                {
                    // Adding 0.5 before the truncating cast rounds to the nearest step. Example:
                    // minimum 2, maximum 10 and value 6 give 0.5 + 254*4/8 = 127.5, stored as 127.
                    b = (byte)(0.5f + 254.0f * (val - minimum) / range);
                }
                quantized[i] = b;
            }

            ObviriaGZip.Compress(quantized, stream);
        }

        public void Decompress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            int num = matrixSize.Width * matrixSize.Height;
            if (matrix.Length != num)
                throw new Exception();

            BinaryReader br = new BinaryReader(stream);
            float minimum = br.ReadSingle();
            float range = br.ReadSingle() - minimum;

            byte[] quantized = ObviriaGZip.Decompress(stream);

            for (int i = 0; i < num; i++)
            {
                byte b = quantized[i];
                float val;
                if (b == 255)
                {
                    val = DataMatrix.NoData;
                }
                else
                {
                    // Byte 127 with minimum 2 and range 8 decodes to 2 + 8*127/254 = 6; the error
                    // stays within half a step, range/508.
                    val = minimum + range * ((float)b / 254.0f);
                }
                matrix[i] = val;
            }
        }
#endregion Instance Methods
    }
}
