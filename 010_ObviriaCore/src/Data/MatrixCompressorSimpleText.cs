/*
 * Encodes a matrix as text: every value is formatted with the invariant culture and followed by a
 * space, and the string is encoded as UTF-16 and compressed through ObviriaGZip. Decompress splits
 * the text on spaces and parses the first width*height tokens back in row-major order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Obviria.Core.Data
{
    public class MatrixCompressorSimpleText : IMatrixCompressor
    {
        #region Static Properties

        public static MatrixCompressorSimpleText Instance { get; private set; } = new MatrixCompressorSimpleText();
#endregion Static Properties

        #region Instance Methods

        public void Compress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            StringBuilder sb = new StringBuilder();
            int k = 0;
            for (int y = 0; y < matrixSize.Height; y++)
            {
                for (int x = 0; x < matrixSize.Width; x++)
                {
                    // Example: a 2 by 1 matrix holding 1.5 and -2 becomes "1.5 -2 ";
                    // RemoveEmptyEntries drops the trailing space on read.
                    sb.Append(String.Format(CultureInfo.InvariantCulture, "{0} ", matrix[k++]));
                }
            }

            string s = sb.ToString();
            ObviriaGZip.Compress(Encoding.Unicode.GetBytes(s), stream);
        }

        public void Decompress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            if (matrix.Length != (matrixSize.Width * matrixSize.Height))
                throw new Exception();

            string[] stringValues = ObviriaGZip.DecompresstoString(stream).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            
            // a decompression quickly check
            if(stringValues.Length< matrixSize.Width * matrixSize.Height)
                throw new Exception();

            // Tokens beyond width*height are ignored, and too few make the check above throw.
            int index = 0;
            for (int y = 0; y < matrixSize.Height; y++)
            {
                for (int x = 0; x < matrixSize.Width; x++)
                {
                    matrix[index] = float.Parse(stringValues[index], CultureInfo.InvariantCulture);
                    index++;
                }
            }
        }
#endregion Instance Methods
    }
}
