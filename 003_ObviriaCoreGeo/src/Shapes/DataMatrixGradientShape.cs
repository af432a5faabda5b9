/*
 * Renders one or more data matrices as a colour-gradient raster through a GPU chart maker. The
 * constructor stores the matrices and the gradient and creates the chart maker. It takes the value
 * range from the gradient or, if that range is empty, from the first matrix. Draw sets up the
 * chart maker for the current canvas, and for each matrix asks GetSourceDestinationRectangles for
 * the latitude bands that overlap the canvas and draws each band as a textured rectangle. It then
 * paints the finished bitmap. The static geometry method cuts matrix rows into bands and maps each
 * band to canvas pixels, adding a second destination when the canvas reports a wrapped copy.
 */
using GenDrawing;
using GenDrawing.GpuInterfaces;
using System;
using System.Collections.Generic;
using Obviria.Core;
using Obviria.Core.Data;

namespace Obviria.CoreGeo.Shapes
{
    // dessine une matrice en faisant un QuadTextured par rectangle avec texture partagée
    public class DataMatrixGradientShape : IShape
    {
        /// <summary>
        /// Colours read from the gradient once in the constructor and handed to the chart maker on
        /// every Draw.
        /// </summary>
        GenColor[] _GradientColors;
        DataMatrixList _Matrices;
        LinearColorGradient _Gradient;
        /// <summary>
        /// Value range mapped onto the gradient; set in the constructor and replaceable through the
        /// MinMax property, which Draw reads on each call.
        /// </summary>
        MinMax _MinMax;
        bool _Smooth;
        GenBitmap _MatrixInGreyBitmap;
        /// <summary>
        /// Created once in the constructor at a 100 by 100 size, resized to the canvas on every
        /// Draw, and released in Dispose.
        /// </summary>
        IGpuChartMaker _GpuChartMaker;

        /// <summary>
        /// Shared by all instances; each Draw and Dispose takes the next number so that the start
        /// and end log lines of one call can be paired.
        /// </summary>
        static int count = 0;

        public object BusinessObject { get; set; }

        /// <summary>
        /// Exact draws the matrix over its bounding box as given and selects the Exact drawing
        /// mode. HalfPixelMore widens the box by half a cell size in GetSourceDestinationRectangles
        /// and selects SoftwareMono in Draw.
        /// </summary>
        public enum BlittingModeEnum
        {
            Exact, HalfPixelMore
        }
        public BlittingModeEnum BlittingMode
        {
            get;
            set;
        }
        public bool DrawFrame { get; set; }

        public MinMax MinMax { 
            get { return _MinMax; } 
            set { _MinMax = value; } 
        }

        /// <summary>
        /// Optional colours copied to the chart maker on each Draw; null values are passed through
        /// as they are.
        /// </summary>
        public GenColor? MinimalColor { get; set; }
        public GenColor? MaximalColor { get; set; }
        /// <summary>
        /// Any exception during construction is logged and swallowed, so the object is still
        /// created even if some fields were never set.
        /// </summary>
        public DataMatrixGradientShape(DataMatrixList matrices, LinearColorGradient gradient, bool smooth = false)
        {
            try
            {
                _Matrices = matrices;
                _Gradient = gradient;
                _GradientColors = gradient.GetColors();
                _Smooth = smooth;
                BlittingMode = BlittingModeEnum.HalfPixelMore;

                _GpuChartMaker = GpuObjectsFactoryInstance.Instance.CreateGpuChartMaker(new Size2D(100, 100), null);
                _MinMax = gradient.MinMax;
                // An empty gradient range falls back to the first matrix's own range; the ranges
                // of the other matrices are not considered.
                if (_MinMax.IsEmpty)
                {
                    _MinMax = _Matrices[0].MinMax;
                }
                _Matrices = [];
                foreach (var matrix in matrices)
                {

                    var filledmatrix = matrix.FillHoles().Data;
                    for (int i = 0; i < filledmatrix.Length; i++)
                    {
                        if (DataMatrix.IsNoData(filledmatrix[i]))
                        {
                            filledmatrix[i] = 0;
                        }
                    }
                    _Matrices.Add(matrix);
                }
            }
            catch (System.Exception exception)
            {
                Logger.Error("DataMatrixGradientShape.ctor()", exception);
            }
        }

        /// <summary>
        /// Wraps a single matrix in a one-element list and delegates to the list constructor.
        /// </summary>
        public DataMatrixGradientShape(DataMatrix matrix, LinearColorGradient gradient, bool smooth = false)
            : this(new DataMatrixList() { matrix }, gradient, smooth)
        {
        }

        /// <summary>
        /// Draws the whole shape in one chart-maker pass: configure, Start, one DrawRectangle per
        /// band, then FinishAndGetBitmap. The resulting bitmap is disposed after it is painted, and
        /// errors are logged rather than thrown.
        /// </summary>
        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            int displayNo = count++;
            try
            {
                Logger.Debug($"DataMatrixGradientShape.Draw() start {displayNo}");

                _GpuChartMaker.MinimalColor = MinimalColor;
                _GpuChartMaker.MaximalColor = MaximalColor;
                _GpuChartMaker.SetSize(canvas.CanvasSize);

                var displayedMinMaxvalues = _MinMax;
                // _MinMax is read here, so a range assigned through the MinMax property after
                // construction takes effect on the next Draw.
                _GpuChartMaker.SetGradientDataInterval(displayedMinMaxvalues, _Gradient.Step);
                _GpuChartMaker.Start(Size2D.Empty, null, _GradientColors);

                if (BlittingMode == BlittingModeEnum.Exact)
                {
                    _GpuChartMaker.DrawingMode = DrawingMode.Exact;
                }
                else
                {
                    _GpuChartMaker.DrawingMode = DrawingMode.SoftwareMono;
                }
                // on fabrique des rectangles à dessiner prenant en compte les tronçonnages de la matrice par le canvas
                foreach (var matrix in _Matrices)
                {                                            // blit Original/Destination rectangles
                    // Each pair holds the source rectangle in matrix cells and the destination in
                    // canvas pixels; the matrix texture is set again before every band.
                    foreach (var sourceAndDest in GetSourceDestinationRectangles(matrix, canvas, BlittingMode))
                    {
                        // dessinons cette texture
                        _GpuChartMaker.SetSourceTexture(matrix.Size, matrix.Data);
                        var sourcerect = sourceAndDest.Item1;
                        var destinationRectangle = sourceAndDest.Item2;
                        _GpuChartMaker.DrawRectangle(sourcerect, destinationRectangle);
                    }
                }

                var triangleStripedBitmap = _GpuChartMaker.FinishAndGetBitmap();

                genGraphics.DrawImage(triangleStripedBitmap);

                triangleStripedBitmap.Dispose();
                Logger.Debug($"DataMatrixGradientShape.Draw() end {displayNo}");
            }
            catch (System.Exception exception)
            {
                Logger.Error("DataMatrixGradientShape.Draw()", exception);
            }
        }

        /// <summary>
        /// Returns (source, destination) pairs, with the source in matrix cell coordinates and the
        /// destination in canvas pixels. Only pairs whose destination meets the canvas are kept, so
        /// a matrix that is fully off screen yields an empty list.
        /// </summary>
        public static List<System.Tuple<Rectangle2DF, Rectangle2DF>> GetSourceDestinationRectangles(DataMatrix matrix, IGeoCanvas canvas, BlittingModeEnum blittingMode)
        {
            var canvasRect = new Rectangle2DF(0, 0, canvas.CanvasSize.Width, canvas.CanvasSize.Height);
            List<Tuple<Rectangle2DF, Rectangle2DF>> result = new();
            // Cell size divides the box extent by Width-1 and Height-1, so the box runs from the
            // first to the last cell position; for example, 11 columns over 10 degrees give 1
            // degree per cell.
            var pixelSizeLon = matrix.BoundingBox.SizeLongitude / (matrix.Size.Width - 1);
            var pixelSizeLat = matrix.BoundingBox.SizeLatitude / (matrix.Size.Height - 1);
            BoundingBox fitToPixelBoundingBox = matrix.BoundingBox;
            // HalfPixelMore passes half a cell size in each direction to Enlarge; the cell sizes
            // used for positioning are then recomputed from the enlarged box.
            if (blittingMode == BlittingModeEnum.HalfPixelMore)
                fitToPixelBoundingBox = fitToPixelBoundingBox.Enlarge(pixelSizeLon / 2, pixelSizeLat / 2);
            // lecgurex est la taille d'un pixel

            var pixSizeLon = fitToPixelBoundingBox.SizeLongitude / (matrix.Size.Width - 1);
            var pixSizeLat = fitToPixelBoundingBox.SizeLatitude / (matrix.Size.Height - 1);

            AffineProjection matrixPositions;
            // A negative projection coefficient at index 5 means rows run from the top latitude
            // downward. Positions are then anchored at the top edge with a negative latitude step;
            // otherwise they are anchored at the bottom edge with a positive step.
            if (matrix.Projection.Coefficients[5] < 0)
            {
                matrixPositions = new AffineProjection(fitToPixelBoundingBox.TopLeft.Latitude, fitToPixelBoundingBox.TopLeft.Longitude, -pixSizeLat, pixSizeLon);
            }
            else
            {
                matrixPositions = new AffineProjection(fitToPixelBoundingBox.BottomRight.Latitude, fitToPixelBoundingBox.TopLeft.Longitude, pixSizeLat, pixSizeLon);
            }

            List<int> linesToDraw = [];
            // Roughly one band per whole degree of latitude, with at least one band. Split rows
            // are spread evenly and consecutive duplicates are dropped: a box 4.7 degrees tall
            // gives deltaLat 4, and 101 rows give 0, 25, 50, 75, 100. With only 3 rows the values
            // 0, 0, 1, 1, 2 collapse to 0, 1, 2.
            int deltaLat = (int)(fitToPixelBoundingBox.SizeLatitude / 1);
            if (deltaLat == 0) deltaLat = 1;
            int ydone = -100000;
            for (int i = 0; i < deltaLat + 1; i++)
            {
                int y = (int)(((float)i / (float)deltaLat) * (matrix.Size.Height - 1));
                if (y != ydone)
                {
                    linesToDraw.Add(y);
                    ydone = y;
                }
            }
            // positionForImageFull is the main placement of the whole box; positionForImageChart
            // is non-empty when the canvas reports a second, wrapped placement.
            var positionForImageFull = canvas.PosToPixelNewSchool(fitToPixelBoundingBox, out Rectangle2DF positionForImageChart);
            canvas.PosToPixel(fitToPixelBoundingBox, out _);
            // Remarque : le troncogage lié à une IMAGE est faux, car les coordonnées
            // no et so ne sont pas forcément commensurables (le truc bizarre c'est le nord...)
            // --> On dessine donc en 2 fois : transparence au dela de 179 et on vient peindre gauche /droite + 360 et 360
            for (int index = 0; index < linesToDraw.Count - 1; index++)
            {
                // n split rows give n-1 bands, each running between two consecutive split rows.
                var t1 = linesToDraw[index];
                var t2 = linesToDraw[index + 1];

                LatLon northPositionPt1 = matrixPositions.PointToPos(new Point2DF(0, t1));
                LatLon southPositionPt2 = matrixPositions.PointToPos(new Point2DF(0, t2));
                // Each band edge is projected on its own, so the vertical placement follows the
                // canvas latitude mapping at that edge instead of one linear stretch of the whole
                // image; horizontally every band takes the full image width.
                float positionPixelNorth = canvas.PosToPixel(northPositionPt1).Y;
                float positionPixelSouth = canvas.PosToPixel(southPositionPt2).Y;
                var bandDestRect = new Rectangle2DF(
                    positionForImageFull.X,
                    positionPixelNorth,
                    positionForImageFull.Width,
                    positionPixelSouth - positionPixelNorth);
                // The source covers every column and the rows t1 to t2, sharing its boundary row
                // with the next band.
                var destHeight = t2 - t1;
                Rectangle2DF originalPositionForImageChart = new Rectangle2DF(
                    -0,
                    0 + t1,
                    (matrix.Size.Width - 1),
                    destHeight);

                var bandVisibleRect = bandDestRect;
                // When rows grow northward, the north edge lies below the south edge and the
                // height is negative. Only the intersection test uses the normalised rectangle;
                // the stored destination keeps its sign.
                if (bandDestRect.Height < 0)
                    bandVisibleRect = new Rectangle2DF(
                        bandDestRect.X,
                        bandDestRect.Y + bandDestRect.Height,
                        bandDestRect.Width,
                        -bandDestRect.Height);

                if (canvasRect.IntersectsWith(bandVisibleRect))
                    result.Add(new Tuple<Rectangle2DF, Rectangle2DF>(originalPositionForImageChart, bandDestRect));
                // le rendu à cheval autour de 360...
                if (!positionForImageChart.IsEmpty)
                {
                    // The wrapped copy reuses the band's vertical span with the second placement's
                    // horizontal span.
                    bandVisibleRect = new Rectangle2DF(
                        positionForImageChart.X,
                        bandDestRect.Y,
                        positionForImageChart.Width,
                        bandDestRect.Height);

                    if (canvasRect.IntersectsWith(bandVisibleRect))
                        result.Add(new Tuple<Rectangle2DF, Rectangle2DF>(originalPositionForImageChart, bandVisibleRect));
                }
            }
            return result;
        }

        /// <summary>
        /// Reports only the first matrix's box, even when several matrices are drawn.
        /// </summary>
        public BoundingBox BoundingBox
        {
            get
            {
                return _Matrices[0].BoundingBox;
            }
        }
        /// <summary>
        /// Releases the bitmap and the chart maker and clears their fields, so a second call skips
        /// both.
        /// </summary>
        public void Dispose()
        {
            int displayNo = count++;
            Logger.Debug($"DataMatrixGradientShape.Dispose() start {displayNo}");
            if (_MatrixInGreyBitmap != null)
            {
                _MatrixInGreyBitmap.Dispose();
                _MatrixInGreyBitmap = null;
            }
            if (_GpuChartMaker != null)
            {
                _GpuChartMaker.Dispose();
                _GpuChartMaker = null;
            }
            _Matrices = null;
            Logger.Debug($"DataMatrixGradientShape.Dispose() end {displayNo}");
        }
    }
}
