/*
 * Compresses a matrix into 16-bit integers. Each value is divided by an accuracy step and rounded,
 * then replaced by its difference from a prediction built from already stored neighbours, and the
 * resulting shorts are gzipped through ObviriaGZip. The stream payload begins with the accuracy as
 * four raw bytes, so Decompress needs only the grid size; the constructor's accuracy is used only
 * for writing. The static array methods mirror each other cell by cell, and 32767 is reserved as
 * the NoData marker.
 */
using System;
using System.IO;

namespace Obviria.Core.Data
{
    public class MatrixCompressorNullEarth : IMatrixCompressor
    {
        #region Instance Fields

        private float _Accuracy = -1f;

        /// <summary>
        /// The largest short value; Quantize clamps real data to at most 32766 so it cannot collide
        /// with this marker.
        /// </summary>
        private static readonly short NoDataQuantized = 32767;
#endregion Instance Fields

        #region Instance Properties

        public float Accuracy => this._Accuracy;
#endregion Instance Properties

        #region Instance Constructors

        /// <summary>
        /// The accuracy is the quantization step Compress uses; 0.01, for example, keeps two
        /// decimals. Decompress does not consult it.
        /// </summary>
        public MatrixCompressorNullEarth(float accuracy_for_writing)
        {
            this._Accuracy = accuracy_for_writing;
        }
#endregion Instance Constructors

        #region Instance Methods

        public void Compress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            // The accuracy goes first, as four bytes in machine byte order, ahead of the
            // ObviriaGZip block.
            var accuracyBytes = BitConverter.GetBytes(Accuracy);
            stream.Write(accuracyBytes, 0, accuracyBytes.Length);
            short[] quantMatrix = Compress(matrix, matrixSize, Accuracy);
            // Two bytes per short, copied in machine byte order.
            byte[] quantMatrixBytes = new byte[quantMatrix.Length * 2];
            Buffer.BlockCopy(quantMatrix, 0, quantMatrixBytes, 0, quantMatrixBytes.Length);
            ObviriaGZip.Compress(quantMatrixBytes, stream);
        }

        public void Decompress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            byte[] accuracyBytes = new byte[4];
            // Reads the accuracy Compress stored; ReadExactly throws if the stream ends first.
            stream.ReadExactly(accuracyBytes, 0, 4);
            float accuracy = BitConverter.ToSingle(accuracyBytes, 0);
            byte[] quantMatrixBytes = ObviriaGZip.Decompress(stream);
            short[] quantMatrix = new short[quantMatrixBytes.Length / 2];
            Buffer.BlockCopy(quantMatrixBytes, 0, quantMatrix, 0, quantMatrixBytes.Length);
            float[] quantMatrixFloat = Decompress(quantMatrix, matrixSize, accuracy);
            // BlockCopy counts bytes, hence four per float, so the target matrix must hold at
            // least as many values as were decoded.
            Buffer.BlockCopy(quantMatrixFloat, 0, matrix, 0, quantMatrixFloat.Length * 4);
        }

        public static short[] Compress(float[] matrix, Size2D matrixSize, float accuracy)
        {
            int width = matrixSize.Width;

            //first quantify
            short[] qMatrix = Quantize(matrix, accuracy);

            //then apply predictor
            short[] diffsMatrix = new short[matrix.Length];

            //first line is a special case
            diffsMatrix[0] = Quantize(matrix[0], accuracy);
            // Along the first row each cell stores its difference from the west neighbour. A
            // NoData cell stores the marker, and a cell after a NoData one stores its own
            // quantized value. Example: quantized 5, 7, NoData, 4 becomes 5, 2, NoData, 4.
            for (int x = 1; x < width; x++)
            {
                short current = qMatrix[x];
                short west = qMatrix[x - 1];
                short diffFromWest;

                if (current != NoDataQuantized)
                {
                    if (west != NoDataQuantized)
                        diffFromWest = (short)(current - west);
                    else
                        diffFromWest = current;
                }
                else
                {
                    diffFromWest = NoDataQuantized;
                }

                diffsMatrix[x] = diffFromWest;
            }

            // From the second row on, the first column stores its difference from the cell above.
            // Every other cell stores prediction minus actual, where the prediction north + west -
            // northWest is exact on a plane. Example: north 10, west 12 and northWest 9 predict
            // 13, and an actual 14 gives residual -1. The arithmetic wraps within short, and
            // Decompress wraps the same way, so the quantized value is restored exactly.
            for (int y = 1; y < matrixSize.Height; y++)
            {
                int index = y * matrixSize.Width;
                diffsMatrix[index] = (short)(qMatrix[index] - qMatrix[index - width]);
                index++;

                for (int x = 1; x < width; x++)
                {
                    short north = qMatrix[index - width];
                    short northWest = qMatrix[index - width - 1];
                    short west = qMatrix[index - 1];

                    short northMinusNorthWest = (short)(north - northWest);
                    short westMinusNorthWest = (short)(west - northWest);
                    short prediction = (short)(northWest + northMinusNorthWest + westMinusNorthWest);
                    short current = qMatrix[index];
                    short residual = (short)(prediction - current);

                    diffsMatrix[index] = residual;

                    index++;
                }
            }

            double total = 0;
            foreach (short v in diffsMatrix)
            {
                total += v;
            }
            return diffsMatrix;
        }

        /// <summary>
        /// Rebuilds rows top to bottom and cells left to right, because each cell's prediction
        /// needs its north, west and north-west values already restored; the result is then scaled
        /// back by the given accuracy.
        /// </summary>
        public static float[] Decompress(short[] compressed, Size2D matrixSize, float accuracy)
        {
            int width = matrixSize.Width;

            short[] unPredicted = new short[compressed.Length];

            //first line is a special case
            unPredicted[0] = compressed[0];

            short previous = unPredicted[0];
            // Mirrors the first-row encoding: the stored 5, 2, NoData, 4 yields 5, 7, NoData, 4,
            // since a value following NoData is taken as absolute.
            for (int x = 1; x < matrixSize.Width; x++)
            {
                short unCompressedVal = compressed[x];
                short current;

                if (unCompressedVal != NoDataQuantized)
                {
                    if (previous != NoDataQuantized)
                        current = (short)(previous + unCompressedVal);
                    else
                        current = unCompressedVal;
                }
                else
                {
                    current = NoDataQuantized;
                }

                unPredicted[x] = current;

                previous = current;
            }

            //the rest of the lines
            for (int y = 1; y < matrixSize.Height; y++)
            {
                int index = y * matrixSize.Width;
                unPredicted[index] = (short)(unPredicted[index - width] + compressed[index]);
                index++;
                for (int x = 1; x < width; x++)
                {
                    short north = unPredicted[index - width];
                    short northWest = unPredicted[index - width - 1];
                    short west = unPredicted[index - 1];

                    short northMinusNorthWest = (short)(north - northWest);
                    short westMinusNorthWest = (short)(west - northWest);
                    short prediction = (short)(northWest + northMinusNorthWest + westMinusNorthWest);
                    short residual = compressed[index];
                    // With prediction 13, residual -1 restores 14.
                    short current = (short)(prediction - residual);

                    unPredicted[index] = current;

                    index++;
                }
            }

            return UnQuantize(unPredicted, accuracy);
        }

        /// <summary>
        /// Quantizes each cell independently, into an array of the same length.
        /// </summary>
        public static short[] Quantize(float[] matrix, float accuracy)
        {
            int l = matrix.Length;
            short[] matrixCopy = new short[l];

            for (int i = 0; i < l; i++)
            {
                matrixCopy[i] = Quantize(matrix[i], accuracy);
            }

            return matrixCopy;

        }

        public static float[] UnQuantize(short[] matrix, float accuracy)
        {
            int l = matrix.Length;
            float[] matrixCopy = new float[l];

            for (int i = 0; i < l; i++)
            {
                matrixCopy[i] = UnQuantize(matrix[i], accuracy);
            }

            return matrixCopy;
        }

        private static short Quantize(float value, float accuracy)
        {
            short shortVal = 0;

            if (value == DataMatrix.NoData)
            {
                shortVal = NoDataQuantized;
            }
            else
            {
                // Example: 1.234 with accuracy 0.01 gives 123. A quotient outside the short range
                // is clamped to the nearest storable value.
                shortVal = (short)Math.Max(short.MinValue, Math.Min(NoDataQuantized - 1, Math.Round(value / accuracy)));
            }

            return shortVal;

        }

        private static float UnQuantize(short value, float accuracy)
        {
            float floatVal = 0;

            if (value == NoDataQuantized)
            {
                floatVal = DataMatrix.NoData;
            }
            else
            {
                // Example: 123 with accuracy 0.01 gives 1.23, about half a step at most from the
                // original value when it was not clamped.
                floatVal = value * accuracy;
            }

            return floatVal;
        }
#endregion Instance Methods
    }
}
