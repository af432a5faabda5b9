/*
 * Declares the renderers that turn DataMatrix data, or a spot's swell analysis, into GenBitmap
 * images of a given canvas size over a bounding box.
 */
using GenDrawing;
using Obviria.Core;
using Obviria.GenDrawing;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface IGribImageCreator
    {
        GenBitmap CreateSwellAnalysisImage(SurfSpot spot, SwellAnalysis swellAnalysis);
        /// <summary>
        /// minValue defaults to -100 when the caller omits it.
        /// </summary>
        GenBitmap CreateBathymetryImage(DataMatrix matrix, BoundingBox bb, Size2D canvasSize, float minValue = -100);
        GenBitmap CreateWavesImage(DataMatrix waveHeightMatrixIn, BoundingBox boundingBox, Size2D canvasSize,
            ChartSource chartSource = ChartSource.None, bool addLegend = false);
        /// <summary>
        /// minValue and maxValue share the default 666.666f, and step defaults to 0. The nullable
        /// palette and colour arguments default to null, and additionalMatrices may be left null.
        /// </summary>
        GenBitmap CreateImage(DataMatrix dataMatrix, BoundingBox bb, Size2D canvasSize,
            float minValue = 666.666f, float maxValue = 666.666f, float step = 0,
            PaletteKind? paletteKind = null, bool invertPalette = false, GenColor? colorWhenOver = null,
            GenColor? colorWhenUnder = null, bool addLegend = false, ChartSource chartSource = ChartSource.None,
            bool matrixUnderChart = true, DataMatrixList additionalMatrices = null);
    }
}
