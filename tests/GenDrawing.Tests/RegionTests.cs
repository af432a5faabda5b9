/*
 * Checks GenRegion set operations on rectangles: union, exclusion and intersection. The results
 * are read through hit tests, the covered percentage, whether the region is full, an image drawn
 * through the region as a mask, and a DataMatrix filled from it.
 */
using System;
using GenDrawing;
using Obviria.Core;
using Xunit;

namespace GenDrawing.Tests
{
    // D3: regions combined through the ClipperLib stand-in.
    public class RegionTests
    {
        static GenRegion Rect(int x, int y, int w, int h)
        {
            return GenRegion.FromRectangle(new Rectangle2D(x, y, w, h));
        }

        [Fact]
        public void RegionsCombineAndMaskAnImage()
        {
            using var region = Rect(0, 0, 10, 20);
            region.Union(Rect(10, 0, 10, 20));
            region.Exclude(Rect(0, 0, 5, 20));
            // Union covers x 0..20, Exclude leaves x 5..20, and the intersection with 0..15 ×
            // 0..10 leaves a 10 × 10 block.
            region.Intersect(Rect(0, 0, 15, 10));
            // Left: x 5..15, y 0..10, a quarter of the 20 × 20 square.
            Assert.True(region.IsVisible(new Point2D(12, 5)));
            Assert.False(region.IsVisible(new Point2D(2, 5)));
            Assert.False(region.IsVisible(new Point2D(17, 5)));
            Assert.False(region.IsVisible(new Point2D(12, 15)));
            // The 10 × 10 block out of 20 × 20 gives 100 / 400 = 25 %.
            Assert.Equal(25f, region.GetCoveredPercentage(20), 0);

            using var tile = GenBitmap.FromSize(new Size2D(20, 20));
            using (var tg = GenGraphics.FromImage(tile))
                tg.Clear(GenColor.Red);
            using var g = new GenGraphics(new Size2D(20, 20), true);
            g.Clear(GenColor.White);
            // The red tile is drawn only inside the region; everything else stays white.
            g.DrawImage(tile, region);
            using var bmp = g.SnapShot();
            Assert.Equal(GenColor.Red, bmp.GetPixel(12, 5));
            Assert.Equal(GenColor.White, bmp.GetPixel(2, 5));
            Assert.Equal(GenColor.White, bmp.GetPixel(12, 15));
        }

        [Fact]
        public void HolesAreOutsideAndCoverageFollowsThem()
        {
            using var region = Rect(0, 0, 20, 20);
            Assert.True(region.IsFull(new Size2D(20, 20)));
            region.Exclude(Rect(5, 5, 10, 10));
            Assert.False(region.IsFull(new Size2D(20, 20)));
            Assert.True(region.IsVisible(new Point2D(2, 2)));
            Assert.False(region.IsVisible(new Point2D(10, 10)));
            // The 10 × 10 hole leaves 300 of the 400 pixels, which is 75 %.
            Assert.Equal(75f, region.GetCoveredPercentage(20), 0);

            var matrix = new DataMatrix(null, new float[400], new Size2D(20, 20), DateTime.UtcNow, null);
            // Cells inside the region receive 1. Data is indexed x + y × width, so 2 + 2 × 20 is
            // cell (2, 2) and 10 + 10 × 20 lies in the hole.
            region.FillMatrix(matrix, 1);
            Assert.Equal(1, matrix.Data[2 + 2 * 20]);
            Assert.Equal(0, matrix.Data[10 + 10 * 20]);
        }
    }
}
