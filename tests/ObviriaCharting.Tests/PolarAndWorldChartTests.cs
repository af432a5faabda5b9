/*
 * Checks two picture builders. SuperBitmapFactory.CreatePolarBitmap is tested by locating its
 * coloured curves down one pixel column. WorldChartBitmapProductionTool is tested through its
 * size, its tile count, its first tile keys and a round trip from position to pixel and back.
 */
using System.Collections.Generic;
using System.Linq;
using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Charting;
using Obviria.Core;
using ReefExplorer;
using Xunit;

namespace ObviriaCharting.Tests
{
    /// <summary>
    /// H4: the swell polar picture and the world chart pixel maths.
    /// </summary>
    public class PolarAndWorldChartTests
    {
        [Fact]
        public void CreatePolarBitmap_DrawsOneCurvePerPeriodAtItsHeight()
        {
            // Run height 2 m: 10 s keeps 50 % everywhere, 14 s keeps 100 %.
            var items = new List<SwellPolarItem>();
            // Twelve directions 30 degrees apart for each period; 10 s gets percentage 1 and 14 s
            // gets 2.
            foreach (float period in new[] { 10f, 14f })
                for (int direction = 0; direction < 360; direction += 30)
                    items.Add(new SwellPolarItem { OutsideSwellDirection = Angle.FromDeg(direction), SwellPeriod = period, SwellHeightPercentage = period == 10 ? 1f : 2f });
            var polar = new SwellPolar(50, 3, LatLon.FromLatLonDegree(43.6, -1.45), 2f, Angle.FromDeg(30), items);

            var bitmap = new SuperBitmapFactory().CreatePolarBitmap(polar, new Size2D(360, 200));

            Assert.Equal(new Size2D(360, 200), bitmap.Size);
            // Down the column at 195°: the red 10 s curve lies lower than the green 14 s curve.
            var column = Enumerable.Range(40, 160).Select(y => (y, c: bitmap.GetPixel(195, y))).ToList();
            int red = column.First(p => p.c.R > 150 && p.c.G < 80 && p.c.B < 80).y;
            int green = column.First(p => p.c.G > 100 && p.c.R < 80 && p.c.B < 80).y;
            // The red curve must lie more than 40 px below the green one; the message reports both
            // rows on failure.
            Assert.True(red > green + 40, $"red at {red}, green at {green}");
        }

        [Fact]
        public void WorldChart_PosToPixelAndBack()
        {
            // At level 5 the world is 32 tiles of 256 px per side, 32 x 256 = 8192, so (0, 0) maps
            // to the centre (4096, 4096); the second key is (1, 0), so the keys advance along X
            // first.
            var tool = new WorldChartBitmapProductionTool { Level = 5 };
            Assert.Equal(8192, tool.Size.Width);
            Assert.Equal(32, tool.NbTiles);
            Assert.Equal(new Point2D(4096, 4096), tool.PosToPixel(new LatLon(0, 0)));
            Assert.Equal(new VirtualEarthTileKey(1, 0, 5), tool.GetTileKeys()[1]);

            foreach (var pos in new[] { new LatLon(43.66, -1.44), new LatLon(-33.9, 151.2), new LatLon(64.1, -21.9) })
            {
                // The round trip must come back within 0.05 degrees for a northern, a southern and
                // a high-latitude position.
                var back = tool.PixelToPos(tool.PosToPixel(pos));
                Assert.Equal(pos.Latitude, back.Latitude, 0.05);
                Assert.Equal(pos.Longitude, back.Longitude, 0.05);
            }
        }
    }
}
