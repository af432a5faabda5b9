/*
 * Turns every cell with a positive value in imageBuffer into a KML placemark. Each placemark is
 * named by that value and placed at the cell's geographic position, and all placemarks are written
 * to kmlFile in one go at the end. imageBuffer is read row by row with the same x + y * Width
 * layout as matrix.Data, so it needs at least Width * Height values.
 */
using Obviria.Core.Data;

namespace Obviria.Core
{
    public class KmlFromMatrixFactory
    {
        #region methods

        public void BuildKml(DataMatrix matrix, string kmlFile, float[] imageBuffer, bool onlyNearLand)
        {
            var datas = matrix.Data;
            kmlBuilder kmlBuilder = new kmlBuilder();
            for (int y = 0; y < matrix.Size.Height; y++)
            {
                for (int x = 0; x < matrix.Size.Width; x++)
                {
                    bool keepIt = true;
                    // A cell is kept only if a negative matrix.Data value (taken as land) lies in
                    // the window from offset -5 to +4 on each axis, clipped at the borders.
                    if (onlyNearLand)
                    {
                        bool foundLand = false;
                        // The scan does not stop at the first land cell, so each cell reads up to
                        // 100 neighbouring values.
                        for (int yd = y - 5; yd < y + 5; yd++)
                        {
                            for (int xd = x - 5; xd < x + 5; xd++)
                            {
                                if (xd >= 0 && yd >= 0 && xd < matrix.Size.Width && yd < matrix.Size.Height)
                                {
                                    var alt = datas[xd + yd * matrix.Size.Width];
                                    if (alt < 0)
                                    {
                                        foundLand = true;
                                    }
                                }
                            }
                        }
                        if (!foundLand)
                        {
                            keepIt = false;
                        }
                    }
                    // For a 100-wide matrix, cell (3, 2) reads index 3 + 2 * 100 = 203.
                    float val = imageBuffer[x + y * matrix.Size.Width];
                    // Zero and negative values never become placemarks, whatever onlyNearLand
                    // says.
                    if (val > 0)
                    {
                        if (keepIt)
                        {
                            // Gives one decimal in the current culture: 2.26 gives "2.3".
                            string text = val.ToString("0.0");
                            var pos = matrix.PointToPos(new Point2D(x, y));
                            var ki = new kmlItem()
                            {
                                Latitude = pos.Latitude,
                                Longitude = pos.Longitude,
                                Name = text
                            };
                            kmlBuilder.Add(ki);
                        }
                    }
                }
            }

            kmlBuilder.WriteToFile(kmlFile);
        }
        #endregion
    }
}
