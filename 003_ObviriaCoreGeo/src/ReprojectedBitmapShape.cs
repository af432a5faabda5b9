/*
 * A map shape that draws a bitmap over the area its projection gives for the bitmap's corners.
 * Drawing cuts that area into latitude bands of at most one degree and maps each band of bitmap
 * rows to the band's own canvas rectangle. It draws a band again where the canvas returns a second
 * rectangle across the antimeridian.
 */
using System;
using Obviria.Core;
using GenBitmap = GenDrawing.GenBitmap;
using GenGraphics = GenDrawing.GenGraphics;

namespace Obviria.CoreGeo
{
    class ReprojectedBitmapShape : IShape, IDisposable
    {
        private IMatrixProjection _Projection;
        private GenBitmap _Bitmap;
        #region IShape Members
        public object BusinessObject { get; set; }
        public ReprojectedBitmapShape(IMatrixProjection projection, GenBitmap bitmap)
        {
            _Projection = projection;
            _Bitmap = bitmap;
        }
        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            BoundingBox bigBB = this.BoundingBox;
            // Uses one more band than the whole degrees of latitude span: a span of 2.5 degrees
            // gives 3 bands of about 0.83 degree each.
            int numberOfSlices = 1 + (int)((bigBB.TopLeft.Latitude - bigBB.BottomRight.Latitude) / 1);
            double latIncr = (bigBB.TopLeft.Latitude - bigBB.BottomRight.Latitude) / numberOfSlices;
            for (int i = 0; i < numberOfSlices; i++)
            {
                double startY = bigBB.BottomRight.Latitude + i * latIncr;
                BoundingBox subBB = BoundingBox.CreateFromRawPositions(
                   new LatLon(startY + latIncr, bigBB.TopLeft.Longitude),
                   new LatLon(startY, bigBB.BottomRight.Longitude));

                Rectangle2DF secondaryRectangle;
                Rectangle2DF pixelRect = canvas.PosToPixel(subBB, out secondaryRectangle);
                float bitmapDrawingHeight = (float)_Bitmap.Size.Height / (float)numberOfSlices;
                float positionTop = (float)i * bitmapDrawingHeight;
                // Band i counts up from the southern edge, so its source rows start at Height
                // minus i band heights. The negative height runs upward toward the top of the
                // bitmap.
                Rectangle2DF bitmapRect = new Rectangle2DF(0, _Bitmap.Size.Height-positionTop, _Bitmap.Size.Width, - bitmapDrawingHeight);
                Rectangle2DF windowRect = new Rectangle2DF(0, 0, canvas.CanvasSize.Width, canvas.CanvasSize.Height);
                // Bands whose projected rectangle misses the canvas are skipped.
                if (windowRect.IntersectsWith(pixelRect))
                {
                    genGraphics.DrawImage(_Bitmap, pixelRect, bitmapRect);
                }
                if (!secondaryRectangle.IsEmpty)
                {
                    if (windowRect.IntersectsWith(secondaryRectangle))
                    {
                        genGraphics.DrawImage(_Bitmap, secondaryRectangle, bitmapRect);
                    }
                }
            }
        }
        public BoundingBox BoundingBox
        {
            get
            {
                // Recomputed on every call from the projection of the bitmap's top-left and
                // bottom-right pixels.
                LatLon topLeft = _Projection.PointToPos(new Point2DF(0, 0));
                LatLon botRight = _Projection.PointToPos(new Point2DF(_Bitmap.Size.Width, _Bitmap.Size.Height));
                BoundingBox bb = BoundingBox.CreateFromPositionsAndCheck(topLeft, botRight);
                return bb;
            }
        }
        #endregion

        public void Dispose()
        {
            // Releases the bitmap once; later calls do nothing.
            if (_Bitmap != null)
            {
                _Bitmap.Dispose();
                _Bitmap = null;
            }
        }
    }
}
