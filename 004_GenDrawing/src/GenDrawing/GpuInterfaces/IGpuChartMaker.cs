using System;

using Obviria.Core;

namespace GenDrawing.GpuInterfaces
{
    /// <summary>
    /// Draws grids of values as colour-graded rectangles into one bitmap: Start, then for each
    /// grid SetSourceTexture and DrawRectangle, then FinishAndGetBitmap.
    /// </summary>
    public interface IGpuChartMaker : IDisposable
    {
        /// <summary>
        /// Colour of values under the gradient interval; null draws them in the first gradient colour.
        /// </summary>
        GenColor? MinimalColor { set; }

        /// <summary>
        /// Colour of values over the gradient interval; null draws them in the last gradient colour.
        /// </summary>
        GenColor? MaximalColor { set; }

        DrawingMode DrawingMode { set; }

        /// <summary>
        /// Size of the bitmap made, in pixels.
        /// </summary>
        void SetSize(Size2D size);

        /// <summary>
        /// Values from minMax.Min to minMax.Max run through the gradient colours, in steps of step
        /// (0 for a continuous gradient).
        /// </summary>
        void SetGradientDataInterval(MinMax minMax, float step);

        /// <summary>
        /// Begins a new bitmap; an empty size keeps the one given to SetSize.
        /// </summary>
        void Start(Size2D size, object context, GenColor[] gradientColors);

        /// <summary>
        /// The grid drawn by the next DrawRectangle calls: size.Width × size.Height values, row by row.
        /// </summary>
        void SetSourceTexture(Size2D size, float[] values);

        /// <summary>
        /// Draws the cells of source (in grid cells, cell i at coordinate i, so 0..Width-1 spans the
        /// grid) into destination (in pixels; a negative height flips it). NoData cells are not drawn.
        /// </summary>
        void DrawRectangle(Rectangle2DF source, Rectangle2DF destination);

        GenBitmap FinishAndGetBitmap();
    }
}
