/*
 * Describes a map zone and derives its geometry from two comma-separated strings. Rectangle parses
 * a pixel rectangle. BoundingBox parses an explicit lat/lon box or, when none is stored, converts
 * the rectangle's corners to coordinates. Both properties parse on every read and throw when a
 * string has fewer than four parts or a non-numeric part.
 */
using System;
using Obviria.Core;

namespace Obviria.BusinessObjects
{
    public class MapZone
    {
        public int FID { get; set; }
        public String MapZoneName { get; set; }
        public String MatrixRectangle { get; set; }
        public String BB { get; set; }
        public int Product { get; set; }
        public String ObviriaDataProduct { get; set; }
        public int DataModelFID { get; set; }

        /// <summary>
        /// Expects integers in the form x,y,width,height, for example 10,20,30,40. Empty entries
        /// are dropped, so doubled commas are tolerated, and null or empty text yields
        /// Rectangle2D.Empty.
        /// </summary>
        public Rectangle2D Rectangle
        {
            get
            {
                String s = MatrixRectangle;
                if (String.IsNullOrEmpty(s)) return Rectangle2D.Empty;

                var split = s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                // int.Parse here uses the current culture, unlike the invariant-culture doubles in
                // BoundingBox.
                int x = int.Parse(split[0]);
                int y = int.Parse(split[1]);
                int width = int.Parse(split[2]);
                int height = int.Parse(split[3]);

                Rectangle2D rectangle = new Rectangle2D(x, y, width, height);
                return rectangle;

            }
        }

        public BoundingBox BoundingBox
        {
            get
            {
                BoundingBox boundingBox;

                if (!String.IsNullOrEmpty(BB))
                {
                    var split = BB.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    // The order is minLat, minLon, maxLat, maxLon, parsed with the invariant
                    // culture so a dot is always the decimal separator.
                    double minLat = double.Parse(split[0], System.Globalization.CultureInfo.InvariantCulture);
                    double minLon = double.Parse(split[1], System.Globalization.CultureInfo.InvariantCulture);
                    double maxLat = double.Parse(split[2], System.Globalization.CultureInfo.InvariantCulture);
                    double maxLon = double.Parse(split[3], System.Globalization.CultureInfo.InvariantCulture);


                    boundingBox = BoundingBox.CreateFromPositionsAndCheck(minLat, minLon, maxLat, maxLon);
                    return boundingBox;
                }
                else
                {
                    double lat;
                    double lon;
                    // Without BB, the top-left and bottom-right pixel corners are converted at
                    // level of detail 4, and 180 is subtracted from each resulting longitude
                    // before the box is built from the two raw points.
                    VirtualEarthTileSystem.PixelXYToLatLong(Rectangle.Left, Rectangle.Top, 4, out lat, out lon);
                    LatLon p1 = new LatLon(lat, lon - 180);

                    VirtualEarthTileSystem.PixelXYToLatLong(Rectangle.Right, Rectangle.Bottom, 4, out lat, out lon);
                    LatLon p2 = new LatLon(lat, lon - 180);

                    boundingBox = BoundingBox.CreateFromRawPositions(p1, p2);
                    return boundingBox;
                }
            }
        }
    }
}
