using System;
using System.IO;

namespace Obviria.Core.Data
{
    /// <summary>
    /// Quantizes each value to a short (value / accuracy), applies a neighbour predictor and gzips
    /// the residuals. 32767 marks no data.
    /// </summary>
    public class MatrixCompressorNullEarth : IMatrixCompressor
    {
        #region Instance Fields

        private float _Accuracy = -1f;

        private static readonly short NoDataQuantized = 32767;
#endregion Instance Fields

        #region Instance Properties

        public float Accuracy => this._Accuracy;
#endregion Instance Properties

        #region Instance Constructors

        public MatrixCompressorNullEarth(float accuracy_for_writing)
        {
            this._Accuracy = accuracy_for_writing;
        }
#endregion Instance Constructors

        #region Instance Methods

        public void Compress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            // The accuracy is also written in the payload, and Decompress uses this copy rather
            // than the constructor value.
            var accuracyBytes = BitConverter.GetBytes(Accuracy);
            stream.Write(accuracyBytes, 0, accuracyBytes.Length);
            short[] quantMatrix = Compress(matrix, matrixSize, Accuracy);
            byte[] quantMatrixBytes = new byte[quantMatrix.Length * 2];
            Buffer.BlockCopy(quantMatrix, 0, quantMatrixBytes, 0, quantMatrixBytes.Length);
            ObviriaGZip.Compress(quantMatrixBytes, stream);
        }

        public void Decompress(Stream stream, float[] matrix, Size2D matrixSize)
        {
            byte[] accuracyBytes = new byte[4];
            stream.Read(accuracyBytes, 0, 4);
            float accuracy = BitConverter.ToSingle(accuracyBytes, 0);
            byte[] quantMatrixBytes = ObviriaGZip.Decompress(stream);
            // Two bytes per short in machine byte order, the same order Compress used.
            short[] quantMatrix = new short[quantMatrixBytes.Length / 2];
            Buffer.BlockCopy(quantMatrixBytes, 0, quantMatrix, 0, quantMatrixBytes.Length);
            float[] quantMatrixFloat = Decompress(quantMatrix, matrixSize, accuracy);
            Buffer.BlockCopy(quantMatrixFloat, 0, matrix, 0, quantMatrixFloat.Length * 4);
        }

        /// <summary>
        /// The first row predicts from the left neighbour; later rows predict W + N - NW and store
        /// prediction minus actual.
        /// </summary>
        public static short[] Compress(float[] matrix, Size2D matrixSize, float accuracy)
        {
            int width = matrixSize.Width;

            //first quantify
            short[] qMatrix = Quantize(matrix, accuracy);

            //then apply predictor
            short[] diffsMatrix = new short[matrix.Length];

            //first line is a special case
            diffsMatrix[0] = Quantize(matrix[0], accuracy);
            // On the first row no-data passes through unchanged, and a value after no-data is
            // stored as is rather than as a difference.
            for (int x = 1; x < width; x++)
            {
                short qMatrixOfTho = qMatrix[x];
                short qMatrixOfThw = qMatrix[x - 1];
                short qMatrixOfThThoOThw;

                if (qMatrixOfTho != NoDataQuantized)
                {
                    if (qMatrixOfThw != NoDataQuantized)
                        qMatrixOfThThoOThw = (short)(qMatrixOfTho - qMatrixOfThw);
                    else
                        qMatrixOfThThoOThw = qMatrixOfTho;
                }
                else
                {
                    qMatrixOfThThoOThw = NoDataQuantized;
                }

                diffsMatrix[x] = qMatrixOfThThoOThw;
            }

            for (int y = 1; y < matrixSize.Height; y++)
            {
                int kOfTho = y * matrixSize.Width;
                // The first cell of each row stores its difference from the cell above.
                diffsMatrix[kOfTho] = (short)(qMatrix[kOfTho] - qMatrix[kOfTho - width]);
                kOfTho++;

                for (int x = 1; x < width; x++)
                {
                    short qMatrixOfThn = qMatrix[kOfTho - width];
                    short qMatrixOfThnw = qMatrix[kOfTho - width - 1];
                    short qMatrixOfTw = qMatrix[kOfTho - 1];

                    short qMatrixOfThnOThnwDiffs = (short)(qMatrixOfThn - qMatrixOfThnw);
                    short qMatrixOfTwOThnwDiffs = (short)(qMatrixOfTw - qMatrixOfThnw);
                    // NW + (N - NW) + (W - NW) = N + W - NW. Example: N=10, W=12, NW=9 gives 13.
                    short qMatrixOfThnwdif = (short)(qMatrixOfThnw + qMatrixOfThnOThnwDiffs + qMatrixOfTwOThnwDiffs);
                    short qMatrixOfTho = qMatrix[kOfTho];
                    short qMatrixOfThnwdifOTho = (short)(qMatrixOfThnwdif - qMatrixOfTho);

                    diffsMatrix[kOfTho] = qMatrixOfThnwdifOTho;

                    kOfTho++;
                }
            }

            double total = 0;
            foreach (short v in diffsMatrix)
            {
                total += v;
            }
            return diffsMatrix;
        }

        public static float[] Decompress(short[] compressed, Size2D matrixSize, float accuracy)
        {
            int width = matrixSize.Width;

            short[] unPredicted = new short[compressed.Length];

            //first line is a special case
            unPredicted[0] = compressed[0];

            short qMatrixOfThw = unPredicted[0];
            for (int x = 1; x < matrixSize.Width; x++)
            {
                short unCompressedVal = compressed[x];
                short qMatrixOfTho;

                if (unCompressedVal != NoDataQuantized)
                {
                    if (qMatrixOfThw != NoDataQuantized)
                        qMatrixOfTho = (short)(qMatrixOfThw + unCompressedVal);
                    else
                        qMatrixOfTho = unCompressedVal;
                }
                else
                {
                    qMatrixOfTho = NoDataQuantized;
                }

                unPredicted[x] = qMatrixOfTho;

                qMatrixOfThw = qMatrixOfTho;
            }

            //the rest of the lines
            for (int y = 1; y < matrixSize.Height; y++)
            {
                int kOfTho = y * matrixSize.Width;
                // Inverts the first-column step: the cell above plus the stored difference.
                unPredicted[kOfTho] = (short)(unPredicted[kOfTho - width] + compressed[kOfTho]);
                kOfTho++;
                for (int x = 1; x < width; x++)
                {
                    short qMatrixOfThn = unPredicted[kOfTho - width];
                    short qMatrixOfThnw = unPredicted[kOfTho - width - 1];
                    short qMatrixOfTw = unPredicted[kOfTho - 1];

                    short qMatrixOfThnOThnwDiffs = (short)(qMatrixOfThn - qMatrixOfThnw);
                    short qMatrixOfTwOThnwDiffs = (short)(qMatrixOfTw - qMatrixOfThnw);
                    short qMatrixOfThnwdif = (short)(qMatrixOfThnw + qMatrixOfThnOThnwDiffs + qMatrixOfTwOThnwDiffs);
                    short qMatrixOfThnwdifOTho = compressed[kOfTho];
                    // Inverts the Compress residual: the prediction minus the stored residual.
                    short qMatrixOfTho = (short)(qMatrixOfThnwdif - qMatrixOfThnwdifOTho);

                    unPredicted[kOfTho] = qMatrixOfTho;

                    kOfTho++;
                }
            }

            return UnQuantize(unPredicted, accuracy);
        }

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
                floatVal = value * accuracy;
            }

            return floatVal;
        }
#endregion Instance Methods
    }
}
