/*
 * Declares writing a float matrix to a stream and reading one back, with its dimensions passed
 * separately.
 */
using System.IO;

namespace Obviria.Core.Data
{
    public interface IMatrixCompressor
    {
        void Compress(Stream stream, float[] matrix, Size2D matrixSize);
        void Decompress(Stream stream, float[] matrix, Size2D matrixSize);
    }
}
