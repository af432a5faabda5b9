/*
 * Draws a grid of direction arrows, one per sampled cell of a DataMatrix whose values are bearings
 * in degrees. Draw can first align its sampling with a coarser nesting matrix. ComputeStep then
 * thins the grid so arrows sit at least about 20 pixels apart. Draw projects each column's X once
 * and walks the rows by that step. Cells that are off-canvas, inside the clip zone or holding
 * NoData are skipped. The colour comes from the delegate or the fixed colour, and negative values
 * are drawn red. Under 50x50 pixels, only a red outline is drawn.
 */
using System.Text.Json.Serialization;

using GenDrawing;

using Obviria.Core;
using Obviria.CoreGeo.DNS;

namespace Obviria.CoreGeo.Shapes
{
    public class DataMatrixArrowCloudShape : IShape
    {
        public delegate GenColor ValueToColorDelegate(float value);

        ValueToColorDelegate _ColorDelegate;
        GenColor _FixedColor;

        DataMatrix _Matrix;
        DataMatrix _NestingMatrix;
        public int VectorLengthPixel
        {
            get;set;
        }
        bool _DrawAxis = true;
        public bool DrawAxis
        {
            get { return _DrawAxis; }
            set { _DrawAxis = value; }
        }
        BoundingBox _ZoneToClip = BoundingBox.Empty;
        public DataMatrixArrowCloudShape(DataMatrix matrix, ValueToColorDelegate colorDelegate)
        {
            _Matrix = matrix;
            _ColorDelegate = colorDelegate;
            _FixedColor = GenColor.Empty;
            this.VectorLengthPixel = 10;
        }

        /// <summary>
        /// The nesting matrix can be set only through this constructor. The delegate constructor
        /// leaves it null, so no alignment happens there.
        /// </summary>
        public DataMatrixArrowCloudShape(DataMatrix matrix, GenColor fixedColor,DataMatrix nestingMatrix=null)
        {
            _Matrix = matrix;
            _ColorDelegate = null;
            _FixedColor = fixedColor;
            this._NestingMatrix = nestingMatrix;
            this.VectorLengthPixel = 10;
        }

        public void SetZoneToClip(BoundingBox zoneToClip)
        {
            this._ZoneToClip = zoneToClip;
        }

        public object BusinessObject { get; set; }

        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            Point2D xyOffset = Point2D.Empty;
            // With a nesting matrix, finds the first column and the first row of this matrix whose
            // position lands on a whole cell index of the nesting matrix. The sampled arrows then
            // line up with the nesting grid.
            if (this._NestingMatrix != null)
            {
                ComputeStep(this._NestingMatrix, canvas);
                for (int xnest = 0; xnest < _Matrix.Width; xnest++)
                {
                    double lonnest = this._Matrix.PointToPos(new Point2D(xnest, 0)).Longitude;
                    var xhnest = this._NestingMatrix.PosToPointF(new LatLon(0, lonnest));
                    double intPartXnest = Math.Round((double)(xhnest.X), 2);
                    // Rounding to two decimals and comparing with the int cast tests for a
                    // near-whole index: 3.004 rounds to 3.00 and matches. If no column matches,
                    // the offset stays 0.
                    if ((int)intPartXnest == intPartXnest)
                    {
                        xyOffset.X = xnest;
                        break;
                    }
                }
                for (int ynest = 0; ynest < _Matrix.Height; ynest++)
                {
                    double latnest = this._Matrix.PointToPos(new Point2D(0, ynest)).Latitude;
                    var yhnest = this._NestingMatrix.PosToPointF(new LatLon(latnest, 0));
                    double intPartYnest = Math.Round((double)(yhnest.Y), 2);
                    if ((int)intPartYnest == intPartYnest)
                    {
                        xyOffset.Y = ynest;
                        break;
                    }
                }
            }

            BoundingBox coreRect = this._Matrix.BoundingBox;
            var rect = canvas.PosToPixel(coreRect, out Rectangle2DF rectL);
            Rectangle2DF clipZ1, clipZ2;
            if (!_ZoneToClip.IsEmpty)
                clipZ1 = canvas.PosToPixel(this._ZoneToClip, out clipZ2);
            else
            {
                clipZ1 = Rectangle2DF.Empty;
                clipZ2 = Rectangle2DF.Empty;
            }
            double totalPixelWidth = rect.Width;
            if (!rectL.IsEmpty)
                totalPixelWidth += rectL.Width;

            if (totalPixelWidth < 50 && rect.Height < 50)
                genGraphics.DrawRectangle(rect, GenColor.Red, 1 * GlobalScale.Scale);
            else
            {
                int step = ComputeStep(_Matrix, canvas);

                // The offsets are taken modulo step, so sampling starts within the first step. For
                // example, offset 5 with step 4 samples 1, 5, 9 and so on.
                xyOffset.X = xyOffset.X % step;
                xyOffset.Y = xyOffset.Y % step;

                // Column X pixels are projected once, from row 0, and reused for every row.
                float[] ptsX = new float[_Matrix.Size.Width];
                for (int ptx = 0; ptx < _Matrix.Size.Width; ptx++)
                {
                    LatLon pt4326at0 = _Matrix.PointToPos(new Point2D(ptx, 0));
                    float ptsXatptx = canvas.PosToPixel(pt4326at0).X;
                    ptsX[ptx] = ptsXatptx;
                }
                int xcount = _Matrix.Size.Width;

                for (int y = xyOffset.Y; y < _Matrix.Size.Height; y += step)
                {
                    LatLon pt4326 = _Matrix.PointToPos(new Point2D(0, y));
                    Point2DF pixel = canvas.PosToPixel(pt4326);
                    // Rows projected above or below the canvas are skipped before any column work.
                    // When axis drawing is on, the row index is printed at the left edge and the
                    // column index at the top.
                    if ((pixel.Y < 0) || (pixel.Y > canvas.CanvasSize.Height))
                        continue;
                    if (_DrawAxis)
                        genGraphics.DrawText(y.ToString(), "Arial", 8 * GlobalScale.Scale, GenColor.Red, new Point2DF(0, pixel.Y), false);
                    for (int subX = xyOffset.X; subX < xcount; subX += step)
                    {
                        if (ptsX[subX] < 0 || ptsX[subX] > canvas.CanvasSize.Width)
                            continue;
                        Point2DF arrowOrigin = new Point2DF(ptsX[subX], pixel.Y);
                        if (clipZ1.Contains(arrowOrigin) || clipZ2.Contains(arrowOrigin))
                            continue;
                        if (_DrawAxis)
                            genGraphics.DrawText(subX.ToString(), "Arial", 8 * GlobalScale.Scale, GenColor.Red, new Point2DF(arrowOrigin.X, 0), false);
                        float value = _Matrix.GetValue(new Point2D(subX, y));
                        if (value != DataMatrix.NoData)
                        {
                            GenColor penColor;
                            if (this._ColorDelegate != null)
                                penColor = this._ColorDelegate(value);
                            else
                                penColor = _FixedColor;
                            // A negative value overrides either colour with red, and the angle
                            // math below still runs on it.
                            if (value < 0)
                                penColor = GenColor.Red;
                            // A value of 180 gives an angle of -90 degrees, so vecX is 0 and vecY
                            // is 1 and the arrow points down by VectorLengthPixel. A dot 3 scaled
                            // pixels wide marks the head at p2.
                            double radians = ((90 - value) * Math.PI) / 180;
                            double vecX = Math.Cos(radians);
                            double vecY = -Math.Sin(radians);
                            Point2DF p2 = new Point2DF(arrowOrigin.X + (float)(VectorLengthPixel * vecX), arrowOrigin.Y + (float)(VectorLengthPixel * vecY));
                            genGraphics.DrawLine(arrowOrigin, p2, penColor, 1 * GlobalScale.Scale, false, false);
                            genGraphics.FillEllipse(new Rectangle2DF(p2.X - 1.5F * GlobalScale.Scale, p2.Y - 1.5F * GlobalScale.Scale, 3 * GlobalScale.Scale, 3 * GlobalScale.Scale), penColor);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Measures the pixel gap between columns 0 and 1 in row 0 and floors it at 1. It then
        /// doubles both the gap and a cell step until the gap reaches 20 pixels, so the result is
        /// always a power of two. For example, a gap of 3 becomes 6, 12 and 24, giving step 8.
        /// </summary>
        private static int ComputeStep(DataMatrix matrix, IGeoCanvas canvas)
        {
            //First, determine how far we want to draw the shapes
            LatLon p4326 = matrix.PointToPos(new Point2D(0, 0));
            var pixel = canvas.PosToPixel(p4326);

            p4326 = matrix.PointToPos(new Point2D(1, 0));
            float stepXpix = canvas.PosToPixel(p4326).X - pixel.X;
            if (stepXpix < 1)
                stepXpix = 1;
            int stepIntPX = 1;
            while (stepXpix < 20)
            {
                stepXpix *= 2;
                stepIntPX *= 2;
            }
            return stepIntPX;
        }

        public BoundingBox BoundingBox => _Matrix.BoundingBox;

        public void Dispose()
        {
            _Matrix = null;
        }
    }
}
