/*
 * Renders a DataMatrix of floats into a GenBitmap and can save the result as PNG. The main
 * CreateGrayBitmap walks the matrix row by row and maps each value to a color: the no-data color,
 * an under or over color, a gray ramp or a palette. It writes four bytes per pixel into a copy of
 * the bitmap's buffer, then copies that buffer back at the end. CreateBottomBitmap and the save
 * helpers are presets over it, and the delegate overload lets the caller choose each gray byte.
 */
using System;
using System.Linq;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.GenDrawing;

namespace GenDrawing
{
	public static class DataMatrixBitmapTools
	{
		/// <summary>
		/// Writes to a fixed debug path; the folder must already exist, otherwise the fallback save
		/// inside SaveDataMatrixToBitmap also throws.
		/// </summary>
		public static void SaveDataMatrixToBitmapInDebugFolder(DataMatrix dataMatrix)
		{
			string fileNameAbsolute;
			fileNameAbsolute = @"c:\removeme\DataMatrix.png";

			SaveDataMatrixToBitmap(dataMatrix, fileNameAbsolute);
		}

		/// <summary>
		/// Colors span the matrix's own min to max, with dark red for no-data. If CreateGrayBitmap
		/// returns null or saving throws, the catch writes a blank 16x16 bitmap to the same file
		/// instead, so a file still appears unless that save fails too.
		/// </summary>
		public static void SaveDataMatrixToBitmap(DataMatrix dataMatrix, string fileName)
		{
			try
			{

				var bmp = CreateGrayBitmap(dataMatrix, dataMatrix.MinMax.Min, dataMatrix.MinMax.Max, GenColor.DarkRed,
					true, false);
				bmp.Save(fileName, GenImageFormat.Png);
				bmp.Dispose();
			}
			catch (Exception ex)
			{
				var bmp = GenBitmap.FromSize(new Size2D(16, 16), false);
				bmp.Save(fileName, GenImageFormat.Png);
				bmp.Dispose();
			}
		}

		/// <summary>
		/// Preset for values at or below 0: from minValue up to 0 they use the inverted Deep
		/// palette, and above 0 they get LandBrown. No-data stays gray, and values below minValue
		/// are clamped to minValue because no under color is given.
		/// </summary>
		public static GenBitmap CreateBottomBitmap(DataMatrix bottomMatrix, float minValue = -100)
		{
			return CreateGrayBitmap(bottomMatrix,
					minValue,
					0,
					noDataColor_: null,
					useless: true,
					colorWhenOver: GenColor.LandBrown,
					paletteKind: PaletteKind.Deep,
					invertPalette: true);
		}

		/// <summary>
		/// A bound exactly equal to 666.666f is replaced by the matrix's own min or max. Any
		/// exception returns null. Pixels are written in the bitmap's own byte order.
		/// </summary>
		public static GenBitmap CreateGrayBitmap(DataMatrix dataMatrix, float minValue = 666.666f, float maxValue = 666.666f,
			GenColor? noDataColor_ = null, bool useless = true,
			bool validDataStartAt1AndNot0 = false, GenColor? colorWhenOver = null,
			GenColor? colorWhenUnder = null,
			PaletteKind? paletteKind = null,
			bool invertPalette = false
			)
		{
			try
			{
				if (minValue == 666.666f)
					minValue = dataMatrix.MinMax.Min;
				if (maxValue == 666.666f)
					maxValue = dataMatrix.MinMax.Max;

				GenBitmap bmp = GenBitmap.FromSize(dataMatrix.Size, false);

				int stride;
				var bytes = bmp.GetBytesBGRA(out stride); var bytesLength = bytes.Length;
				// Pixel bytes follow the bitmap's color type, so red goes first for Rgba8888 and
				// blue goes first otherwise.
				bool rgba = bmp.ColorType == SkiaSharp.SKColorType.Rgba8888;
				var width = dataMatrix.Size.Width;

				float range = maxValue - minValue;

				GenColor noDataColor;
				if (!noDataColor_.HasValue)
					noDataColor = GenColor.Gray;
				else
					noDataColor = noDataColor_.Value;

				byte aNoData, rNoData, gNoData, bNoData;
				noDataColor.GetARGB(out aNoData, out rNoData, out gNoData, out bNoData);

				// These stay zero when no color is given; they are only read after the matching
				// HasValue check passes.
				byte rUnder = 0, gUnder = 0, bUnder = 0, aUnder = 0;
				if (colorWhenUnder.HasValue)
					colorWhenUnder.Value.GetARGB(out aUnder, out rUnder, out gUnder, out bUnder);

				byte rOver = 0, gOver = 0, bOver = 0, aOver = 0;
				if (colorWhenOver.HasValue)
					colorWhenOver.Value.GetARGB(out aOver, out rOver, out gOver, out bOver);

				Palette palette = null;
				if (paletteKind != null)
					palette = PalettesManager.GetColors(paletteKind.Value);

				for (int row = 0; row < dataMatrix.Size.Height; row++)
				{
					// Each row starts at row*stride in the buffer, while the matrix index uses
					// row*width, because the buffer holds 4 bytes per pixel.
					int indexCol = row * stride;

					for (int col = 0; col < width; col++)
					{
						float fVal = dataMatrix.Data[col + row * width];

						byte a, r, b, g;
						// No-data is tested first, so it is never clamped or colored as under or
						// over.
						if (fVal == DataMatrix.NoData)
						{
							a = aNoData; r = rNoData; g = gNoData; b = bNoData;
						}
						else if (fVal < minValue && colorWhenUnder.HasValue)
						{
							r = rUnder; g = gUnder; b = bUnder; a = aUnder;
						}
						else if (fVal > maxValue && colorWhenOver.HasValue)
						{
							r = rOver; g = gOver; b = bOver; a = aOver;
						}
						else
						{
							// Out-of-range values that have no dedicated color are clamped, so
							// they take the end color of the ramp or palette.
							if (fVal < minValue)
								fVal = minValue;
							if (fVal > maxValue)
								fVal = maxValue;

							if (palette == null)
							{
								// Example with min 0 and max 100: value 25 gives ratio 0.25 and
								// gray 63 (0.25*254 truncated), and inverted it gives 0.75 and
								// 190. With validDataStartAt1AndNot0 the byte is 1 + 63 = 64, so
								// valid data never produces 0 and tops out at 255.
								float ratio = (fVal - minValue) / range;

								if (invertPalette)
									ratio = 1 - ratio;

								if (ratio < 0) ratio = 0;
								if (ratio > 1) ratio = 1;
								byte b1;
								if (validDataStartAt1AndNot0)
									b1 = (byte)(1 + ratio * 254);
								else
									b1 = (byte)(ratio * 254);

								a = (byte)255;
								r = b1;
								g = b1;
								b = b1;
							}
							else
							{
								if (fVal < minValue)
									fVal = minValue;
								if (fVal > maxValue)
									fVal = maxValue;
								float ratio = (fVal - minValue) / range;
								if (invertPalette)
									ratio = 1 - ratio;
								palette.GetColor(ratio, out a, out r, out g, out b);
							}
						}

						bytes[indexCol++] = rgba ? r : b;
						bytes[indexCol++] = g;
						bytes[indexCol++] = rgba ? b : r;
						bytes[indexCol++] = a;
					}
				}

				bmp.SetBytesBGRA(bytes, stride);
				return bmp;
			}
			catch
			{
				return null;
			}
		}

		public delegate byte ModifyValuesFloatToByteDelegate(float value);

		/// <summary>
		/// The bitmap allows transparency, but alpha is always 255. Each matrix value goes through
		/// modifyValueFunction, and the result fills all three color bytes, so channel order does
		/// not matter. Any exception, including one from the delegate, is logged and null is
		/// returned.
		/// </summary>
		public static GenBitmap CreateGrayBitmap(DataMatrix dataMatrix, ModifyValuesFloatToByteDelegate modifyValueFunction)
		{
			GenBitmap bmp = null;

			try
			{
				bmp = GenBitmap.FromSize(dataMatrix.Size, true);

				int stride;
				var bytes = bmp.GetBytesBGRA(out stride); int bytesLength = bytes.Length;
				var width = dataMatrix.Size.Width;


				for (int row = 0; row < dataMatrix.Size.Height; row++)
				{
					int indexCol = row * stride;

					for (int col = 0; col < width; col++)
					{
						float fVal = dataMatrix.Data[col + row * width];


						var val = modifyValueFunction(fVal);
						bytes[indexCol++] = val;
						bytes[indexCol++] = val;
						bytes[indexCol++] = val;
						bytes[indexCol++] = (byte)255;
					}
				}

				bmp.SetBytesBGRA(bytes, stride);
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				bmp = null;
			}

			return bmp;
		}

	}
}
