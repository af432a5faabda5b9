/*
 * Draws a cloud of direction arrows from a flat list of numbers read in triples of longitude,
 * latitude and direction in degrees. The constructors store the list and compute its bounding box
 * once. Draw projects that box to pixels. When the box is under 50 pixels both wide and tall, it
 * draws only a red outline. Otherwise every point that falls on the canvas and outside the
 * optional clip zone gets a small white dot and a 10-pixel white stroke toward its direction.
 */
using System.Text.Json.Serialization;

using GenDrawing;

using Obviria.Core;
using Obviria.CoreGeo.DNS;

namespace Obviria.CoreGeo.Shapes
{
    public class ArrowCloudShape : IShape
    {
        public delegate GenColor ValueToColorDelegate(float value);
        public object BusinessObject
        {
            get;set;
        }


        ValueToColorDelegate _ColorDelegate;
        GenColor _FixedColor;

        /// <summary>
        /// Flat triples: index i is longitude, i+1 latitude and i+2 direction in degrees, so every
        /// loop steps by 3. A count that is not a multiple of 3 makes the i+1 or i+2 read go past
        /// the end.
        /// </summary>
        List<double> _Points;

        BoundingBox _ZoneToClip;

        public ArrowCloudShape(List<double> points, ValueToColorDelegate colorDelegate, BoundingBox zoneToClip)
        {
            _Points = points;
            _ColorDelegate = colorDelegate;
            _FixedColor = GenColor.Empty;
            _ZoneToClip = zoneToClip;
            this.ComputeBoundingBox();
        }

        public ArrowCloudShape(List<double> points, ValueToColorDelegate colorDelegate) : 
               this(points, colorDelegate, BoundingBox.Empty) { }

        public ArrowCloudShape(List<double> points, GenColor fixedColor)
        {
            _Points = points;
            _ColorDelegate = null;
            _FixedColor = fixedColor;
            this.ComputeBoundingBox();
        }

        /// <summary>
        /// Grows a new box over every (lat, lon) pair and skips the direction value. Draw relies on
        /// this box for its too-small test.
        /// </summary>
        private void ComputeBoundingBox()
        {
            _BoundingBox = new BoundingBox();
            for (int i = 0; i < _Points.Count; i += 3)
            {
                double lon = _Points[i];
                double lat = _Points[i + 1];
                _BoundingBox.Enlarge(new LatLon(lat, lon));
            }
        }

        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {

            BoundingBox coreRect = this._BoundingBox;

            Rectangle2DF rectL;
            // PosToPixel gives the main pixel rectangle and, through out, a second one. The second
            // one's width is added only when it is not empty.
            var rect = canvas.PosToPixel(coreRect, out rectL);

            Rectangle2DF clipZ1, clipZ2;
            if (!_ZoneToClip.IsEmpty)
                clipZ1 = canvas.PosToPixel(_ZoneToClip, out clipZ2);
            else
            {
                clipZ1 = Rectangle2DF.Empty;
                clipZ2 = Rectangle2DF.Empty;
            }

            double totalPixelWidth = rect.Width;
            if (!rectL.IsEmpty)
                totalPixelWidth += rectL.Width;

            // The shape counts as too small only when the summed width and the height are both
            // below 50 pixels. For example, 40 x 80 still draws arrows.
            bool isTooSmall = totalPixelWidth < 50 && rect.Height < 50;

            Rectangle2DF renderCanvas = new Rectangle2DF(new Point2DF(0, 0), (Size2DF)canvas.CanvasSize);

            if (isTooSmall)
                genGraphics.DrawRectangle(rect, GenColor.Red, 3 * GlobalScale.Scale);
            else
                for (int i =0; i< _Points.Count; i+=3)
                {
                    double x = _Points[i];
                    double y = _Points[i + 1];
                    double direction = _Points[i + 2];
                    LatLon pt4326 = new LatLon(y, x);
                    Point2DF pixel=canvas.PosToPixel(pt4326);

                    if (renderCanvas.Contains(pixel))
                        if (!clipZ1.Contains(pixel) && !clipZ2.Contains(pixel))
                        {
                            genGraphics.FillEllipse(new Rectangle2DF(pixel.X - 1, pixel.Y - 1, 2, 2), GenColor.White);
                            // Turns a compass bearing into a math angle. A direction of 0 gives 90
                            // degrees, so vecX is 0 and vecY is -1, and the stroke goes up because
                            // screen Y grows downward. A direction of 90 gives vecX 1 and vecY 0,
                            // a stroke to the right.
                            double radians = ((90 - direction) * Math.PI) / 180;
                            double vecX = Math.Cos(radians);
                            double vecY = -Math.Sin(radians);
                            Point2DF p2 = new Point2DF(pixel.X + (float)(10 * vecX), pixel.Y + (float)(10 * vecY));
                            genGraphics.DrawLine(pixel, p2, GenColor.White, 1 * GlobalScale.Scale, false, false);
                        }
                }
        }

        public BoundingBox BoundingBox => _BoundingBox;

        BoundingBox _BoundingBox;

        public void Dispose()
        {
            _Points = null;
        }
    }
}
