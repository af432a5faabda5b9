/*
 * Checks the palettes and the colouring of matrices. PalettesManager returns 380-entry palettes
 * sampled by a position from 0 to 1. CreateBottomBitmap colours each matrix cell as depth, land or
 * NoData.
 */
using System;
using GenDrawing;
using Obviria.Core;
using Obviria.GenDrawing;
using Xunit;
using static GenDrawing.Tests.DrawingTests;

namespace GenDrawing.Tests
{
    // D2: palettes, grid-to-image and the software gradient raster.
    public class RasterTests
    {
        /// <summary>
        /// The height is values.Length / width in integer division, so values beyond a multiple of
        /// width are left out of the size.
        /// </summary>
        static DataMatrix Matrix(int width, params float[] values)
        {
            return new DataMatrix(null, values, new Size2D(width, values.Length / width), DateTime.UtcNow, null);
        }

        [Fact]
        public void PalettesAreReadFromTheirBandOfTheEmbeddedImage()
        {
            var gray = PalettesManager.GetColors(PaletteKind.Gray);
            Assert.Equal(380, gray.Colors.Length);
            // Entries 0 and 379 are the two ends, so sampling at 0.5 lands near the middle gray.
            Assert.True(Near(gray.Colors[0], GenColor.Black) && Near(gray.Colors[379], GenColor.White));
            gray.GetColor(0.5f, out byte a, out byte r, out byte g, out byte b);
            Assert.True(Near(GenColor.FromArgb(a, r, g, b), GenColor.Gray));
            // Between two entries the colour is interpolated: black-white at 0.25 falls half way.
            new Palette { Colors = new[] { GenColor.Black, GenColor.White } }.GetColor(0.25f, out a, out r, out g, out b);
            Assert.True(Near(GenColor.FromArgb(a, r, g, b), GenColor.Gray));
            // Neighbouring bands must not bleed in: Thermal runs dark blue to yellow, Blue light to dark.
            var thermal = PalettesManager.GetColors(PaletteKind.Thermal).Colors;
            Assert.True(thermal[0].B > thermal[0].R && thermal[379].R > 200 && thermal[379].B < 120);
            var blue = PalettesManager.GetColors(PaletteKind.Blue).Colors;
            Assert.True(blue[0].R > 200 && blue[379].B > 120 && blue[379].R < 40);
        }

        [Fact]
        public void BottomBitmapColoursDepthLandAndNoData()
        {
            var deep = PalettesManager.GetColors(PaletteKind.Deep).Colors;
            using var bmp = DataMatrixBitmapTools.CreateBottomBitmap(Matrix(3, -50, 5, DataMatrix.NoData));
            // The three cells test the three cases: −50 is coloured from the Deep palette, 5 is
            // land, and NoData is gray.
            Assert.True(Near(bmp.GetPixel(0, 0), deep[190]));
            Assert.Equal(GenColor.LandBrown, bmp.GetPixel(1, 0));
            Assert.Equal(GenColor.Gray, bmp.GetPixel(2, 0));
        }
    }
}
