using System;
using GenDrawing;
using GenDrawing.GpuInterfaces;
using Obviria.Core;
using Obviria.GenDrawing;
using Xunit;
using static GenDrawing.Tests.DrawingTests;

namespace GenDrawing.Tests
{
    // D2: palettes, grid-to-image and the software gradient raster.
    public class RasterTests
    {
        static DataMatrix Matrix(int width, params float[] values)
        {
            return new DataMatrix(null, values, new Size2D(width, values.Length / width), DateTime.UtcNow, null);
        }

        [Fact]
        public void PalettesAreReadFromTheirBandOfTheEmbeddedImage()
        {
            var gray = PalettesManager.GetColors(PaletteKind.Gray);
            Assert.Equal(380, gray.Colors.Length);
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
            Assert.True(Near(bmp.GetPixel(0, 0), deep[190]));
            Assert.Equal(GenColor.LandBrown, bmp.GetPixel(1, 0));
            Assert.Equal(GenColor.Gray, bmp.GetPixel(2, 0));
        }

        static IGpuChartMaker StartMaker(Size2D size, MinMax minMax, float step, DrawingMode mode, params GenColor[] colors)
        {
            // As the program's start does, then as DataMatrixGradientShape drives it.
            GpuObjectsFactoryInstance.SetInstance(new SoftwareGpuObjectsFactory());
            var maker = GpuObjectsFactoryInstance.Instance.CreateGpuChartMaker(new Size2D(100, 100), null);
            maker.MinimalColor = GenColor.White;
            maker.MaximalColor = null;
            maker.SetSize(size);
            maker.SetGradientDataInterval(minMax, step);
            maker.Start(Size2D.Empty, null, colors);
            maker.DrawingMode = mode;
            return maker;
        }

        [Fact]
        public void GpuChartMakerColoursEachCellIntoItsDestination()
        {
            using var maker = StartMaker(new Size2D(4, 2), new MinMax(0, 10), 0, DrawingMode.Exact, GenColor.Blue, GenColor.Green, GenColor.Red);
            maker.SetSourceTexture(new Size2D(3, 2), new float[] { 0, 5, 10, DataMatrix.NoData, -5, 20 });
            maker.DrawRectangle(new Rectangle2DF(0, 0, 2, 1), new Rectangle2DF(0, 0, 3, 2));
            using var bmp = maker.FinishAndGetBitmap();

            Assert.Equal(new Size2D(4, 2), bmp.Size);
            Assert.Equal(GenColor.Blue, bmp.GetPixel(0, 0));
            Assert.Equal(GenColor.Green, bmp.GetPixel(1, 0));
            Assert.Equal(GenColor.Red, bmp.GetPixel(2, 0));
            Assert.Equal(0, bmp.GetPixel(0, 1).A);
            Assert.Equal(GenColor.White, bmp.GetPixel(1, 1));
            Assert.Equal(GenColor.Red, bmp.GetPixel(2, 1));
            Assert.Equal(0, bmp.GetPixel(3, 0).A);
        }

        [Fact]
        public void GpuChartMakerInterpolatesStepsAndFlips()
        {
            var ramp = new GenColor[10];
            for (byte i = 0; i < 10; i++)
                ramp[i] = GenColor.FromArgb(255, (byte)(i * 20), 0, 0);
            using var maker = StartMaker(new Size2D(5, 4), new MinMax(0, 10), 5, DrawingMode.SoftwareMono, ramp);
            maker.SetSourceTexture(new Size2D(2, 2), new float[] { 0, 10, 0, 0 });
            // Negative height: grid row 0 lands at the bottom.
            maker.DrawRectangle(new Rectangle2DF(0, 0, 1, 1), new Rectangle2DF(0, 4, 5, -4));
            using var bmp = maker.FinishAndGetBitmap();

            // Bottom row reads 0.88, 2.6, 4.4, 6.1, 7.9: below 5 is step 0 (R 0), then step 5 (R 100).
            Assert.Equal(new byte[] { 0, 0, 0, 100, 100 }, Array.ConvertAll(new[] { 0, 1, 2, 3, 4 }, x => bmp.GetPixel(x, 3).R));
            Assert.Equal(0, bmp.GetPixel(4, 0).R);
        }
    }
}
