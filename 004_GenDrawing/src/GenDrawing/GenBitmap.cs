/*
 * Wraps a SkiaSharp SKBitmap with size, creation, decoding, encoding and raw pixel access. Size is
 * cached at construction and cleared by Dispose. The byte-array helpers assume tightly packed
 * 4-byte pixels and take stride as width*4. Callers pair GetBytesBGRA with SetBytesBGRA: copy the
 * buffer out, edit it, copy it back. The methods named BGRA return bytes in the bitmap's actual
 * channel order, Bgra8888 or Rgba8888 depending on creation, and the RGBA variants swap the first
 * and third byte of each pixel.
 */
using System;
using System.Linq;
using SkiaSharp;
using Obviria.Core;
using Obviria.Core.Data;

namespace GenDrawing
{
	public class GenBitmap : IDisposable
	{
		SKBitmap _Image;
		public Size2D Size { get; private set; }

		public SKBitmap Image
		{
			get { return _Image; }
			private set { _Image = value; }
		}

		/// <summary>
		/// Both accepted formats produce an Rgba8888 unpremultiplied bitmap; any other format
		/// throws.
		/// </summary>
		public static GenBitmap FromSize(Size2D size, GenPixelFormat format)
		{
			SKColorType colorType;
			SKAlphaType alphaType;

			switch (format)
			{
				case GenPixelFormat.RGB24:
				case GenPixelFormat.RGBA32:
					break;
				default:
					throw new Exception();
			}

			colorType = SKColorType.Rgba8888;
			alphaType = SKAlphaType.Unpremul;

			return new GenBitmap(new SKBitmap(size.Width, size.Height, colorType, alphaType));
		}

		public SKColorType ColorType
		{
			get { return _Image.ColorType; }
		}

		/// <summary>
		/// Picks Bgra8888 when PlateformTools.IsPC() is true and Rgba8888 otherwise.
		/// Non-transparent bitmaps are marked opaque and transparent ones unpremultiplied.
		/// </summary>
		public static GenBitmap FromSize(Size2D size, bool isTransparent = false)
		{
			SKColorType type;

			if (PlateformTools.IsPC())
				type = SKColorType.Bgra8888;
			else
				type = SKColorType.Rgba8888;

			return new GenBitmap(new SKBitmap(size.Width, size.Height, type, isTransparent ? SKAlphaType.Unpremul : SKAlphaType.Opaque));
		}

		public static GenBitmap FromSize(int width, int height)
		{
			return FromSize(new Size2D(width, height), false);
		}

		public int Width { get { return this.Size.Width; } }
		public int Height { get { return this.Size.Height; } }

		public GenColor GetPixel(int x, int y)
		{
			SKColor color = _Image.GetPixel(x, y);
			return GenColor.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
		}

		/// <summary>
		/// SKColor takes red, green, blue, alpha in that order, unlike the ARGB order of
		/// GenColor.FromArgb used in GetPixel.
		/// </summary>
		public void SetPixel(int x, int y, GenColor color)
		{
			SKColor skcolor = new SKColor(color.R, color.G, color.B, color.A);
			_Image.SetPixel(x, y, skcolor);
		}

		public GenBitmap(SKBitmap bitmap)
		{
			_Image = bitmap;
			this.Size = new Size2D(bitmap.Width, bitmap.Height);
		}

		/// <summary>
		/// Returns null both when Skia cannot decode the stream and when decoding throws; only the
		/// second case is logged.
		/// </summary>
		public static GenBitmap FromStream(System.IO.Stream stream)
		{
			GenBitmap result = null;

			try
			{
				var image = SKBitmap.Decode(stream);
				if (image == null)
					result = null;
				else
					result = new GenBitmap(image);
			}
			catch (Exception ex)
			{
				Logger.Error("GenBitmap.FromStream ", ex);
				result = null;
			}

			return result;
		}

		/// <summary>
		/// A missing file yields null without logging, and the file stream is closed once decoding
		/// ends.
		/// </summary>
		public static GenBitmap FromFile(string path)
		{
			GenBitmap image;

			if (!System.IO.File.Exists(path))
				image = null;
			else
			{
				using (System.IO.Stream stream = System.IO.File.OpenRead(path))
				{
					image = GenBitmap.FromStream(stream);
				}
			}

			return image;
		}

		/// <summary>
		/// Calling it again does nothing more. Afterwards Size is empty and any use of Image or the
		/// pixel methods fails.
		/// </summary>
		public void Dispose()
		{
			if (_Image != null)
				_Image.Dispose();
			_Image = null;
			Size = Size2D.Empty;
		}

		public void Save(string path, GenImageFormat genImageFormat = GenImageFormat.Png)
		{
			using (var stream = System.IO.File.Create(path))
				this.Save(stream, genImageFormat);
		}

		/// <summary>
		/// path is treated as a name inside the fixed debug folder.
		/// </summary>
		public void SaveRemoveme(string path, GenImageFormat genImageFormat = GenImageFormat.Png)
		{
			path = System.IO.Path.Combine(@"c:\removeme", path);
			this.Save(path, genImageFormat);
		}

		public void Save(System.IO.Stream stream, GenImageFormat genImageFormat = GenImageFormat.Png)
		{
			Save(stream, genImageFormat, 90);
		}

		/// <summary>
		/// The returned stream is rewound to the start and belongs to the caller, who must dispose
		/// it.
		/// </summary>
		public System.IO.MemoryStream Save(GenImageFormat genImageFormat, int quality = 90)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			this.Save(stream, genImageFormat, quality);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			return stream;
		}

		public Byte[] ToJpegByteArray(int quality)
		{
			Byte[] byteArray = null;
			using (var stream = this.Save(GenImageFormat.Jpeg, quality))
				byteArray = stream.ToArray();

			return byteArray;
		}

		/// <summary>
		/// Save already rewinds the stream, so the second Seek also leaves the position at 0.
		/// </summary>
		public System.IO.MemoryStream ToJpegStream(int quality)
		{
			var stream = this.Save(GenImageFormat.Jpeg, quality);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			return stream;
		}

		/// <summary>
		/// quality is passed straight to Skia's encoder, and formats outside the switch throw.
		/// </summary>
		public void Save(System.IO.Stream stream, GenImageFormat genImageFormat, int quality)
		{
			SKEncodedImageFormat format;

			switch (genImageFormat)
			{
				case GenImageFormat.Bmp: format = SKEncodedImageFormat.Bmp; break;
				case GenImageFormat.Gif: format = SKEncodedImageFormat.Gif; break;
				case GenImageFormat.Icon: format = SKEncodedImageFormat.Ico; break;
				case GenImageFormat.Jpeg: format = SKEncodedImageFormat.Jpeg; break;
				case GenImageFormat.Png: format = SKEncodedImageFormat.Png; break;
				default:
					throw new Exception();
			}
			using (var skStream = new SKManagedWStream(stream))
			{
				_Image.Encode(skStream, format, quality);
			}
		}


		public void SetPixels(byte[] pixels)
		{
			throw new Exception();
		}

		/// <summary>
		/// Copies width*height*4 bytes from Skia's pixel memory, so it relies on rows having no
		/// padding. The copy is detached, so edits only take effect through SetBytesBGRA.
		/// </summary>
		public byte[] GetBytesBGRA(out int stride)
		{
			var intPtr1 = this.Image.GetPixels();
			var length = Size.Width * Size.Height * 4;
			var b1 = new byte[length];
			System.Runtime.InteropServices.Marshal.Copy(intPtr1, b1, 0, length);
			stride = Size.Width * 4;
			return b1;
		}

		/// <summary>
		/// Bounds outside the image throw. The whole image is copied, then the rectangle's pixels
		/// are packed row by row with no gaps. For a 10-pixel-wide image and a rectangle at (2, 1),
		/// the first pixel read starts at 1*40 + 2*4 = 48.
		/// </summary>
		public byte[] GetBytesBGRA(Rectangle2D rectangle)
		{
			if (rectangle.X < 0) throw new Exception();
			if (rectangle.Y < 0) throw new Exception();
			if (rectangle.Right > Width) throw new Exception();
			if (rectangle.Bottom > Height) throw new Exception();

			var intPtr1 = Image.GetPixels();
			var length = Size.Width * Size.Height * 4;
			var bytes = new byte[length];
			System.Runtime.InteropServices.Marshal.Copy(intPtr1, bytes, 0, length);
			int stride = Size.Width * 4;

			byte[] result = new byte[rectangle.Width * rectangle.Height * 4];
			int indexResult = 0;

			var left = rectangle.Left;
			var right = rectangle.Right;
			for (int row = rectangle.Top; row < rectangle.Bottom; row++)
			{
				for (int col = left; col < right; col++)
				{
					int index = row * stride + col * 4;

					result[indexResult++] = bytes[index++];
					result[indexResult++] = bytes[index++];
					result[indexResult++] = bytes[index++];
					result[indexResult++] = bytes[index++];
				}
			}

			return result;
		}

		public byte[] GetBytesRGBA(out int stride)
		{
			byte[] bytes = this.GetBytesBGRA(out stride);
			return ReorderBGRAToRGBAOrViceVersa(bytes, stride);
		}

		/// <summary>
		/// The pointer aims straight into the SKBitmap's memory, so writes show up without
		/// SetBytesBGRA; it must not be used after Dispose.
		/// </summary>
		public unsafe byte* GetPointerBGRA(out int stride)
		{
			var intPtr1 = this.Image.GetPixels();
			var ptr = (byte*)intPtr1.ToPointer();

			stride = Size.Width * 4;
			return ptr;
		}

		/// <summary>
		/// stride is not used. bytes.Length bytes are copied, so the array must not be larger than
		/// the pixel buffer.
		/// </summary>
		public void SetBytesBGRA(byte[] bytes, int stride)
		{
			var intPtr1 = this.Image.GetPixels();
			System.Runtime.InteropServices.Marshal.Copy(bytes, 0, intPtr1, bytes.Length);
		}

		public void SetBytesRGBA(byte[] bytes, int stride)
		{
			var bytes2 = ReorderBGRAToRGBAOrViceVersa(bytes, stride);
			this.SetBytesBGRA(bytes2, stride);
		}

		/// <summary>
		/// Swapping bytes 0 and 2 of each pixel is its own inverse, so one method serves both
		/// directions. The row count is length / stride, and each row holds stride / 4 pixels.
		/// </summary>
		private byte[] ReorderBGRAToRGBAOrViceVersa(byte[] bytes, int stride)
		{
			int bytesLength = bytes.Length;
			var result = new byte[bytesLength];

			int nbRows = bytesLength / stride;
			int rowPixels = stride / 4;

			for (int row = 0; row < nbRows; row++)
			{
				int indRow = row * stride;

				for (int col = 0; col < rowPixels; col++)
				{
					result[indRow] = bytes[indRow + 2];
					result[indRow + 1] = bytes[indRow + 1];
					result[indRow + 2] = bytes[indRow];
					result[indRow + 3] = bytes[indRow + 3];

					indRow += 4;
				}
			}
			return result;
		}

		/// <summary>
		/// Float division, so a zero height gives infinity or NaN instead of throwing.
		/// </summary>
		public float AspectRatio
		{
			get
			{
				return (float)this.Size.Width / (float)this.Size.Height;
			}
		}

		public (double avgBright, double threshBright) GetBrightness01(byte thresholdForSecondMethod)
		{
			return GetBrightness01(Rectangle2D.Empty, thresholdForSecondMethod);
		}

		/// <summary>
		/// Returns two values: the mean of each sampled pixel's brightest channel scaled to 0..1,
		/// and the share of sampled pixels whose brightest channel exceeds the threshold. Taking
		/// the max of the first three bytes makes both results independent of channel order.
		/// </summary>
		public (double avgBright, double threshBright) GetBrightness01(Rectangle2D rect, byte thresholdForSecondMethod)
		{
			if (rect.IsEmpty)
				rect = new Rectangle2D(0, 0, Width, Height);

			var bytes = this.GetBytesBGRA(rect);
			int boxHeight = rect.Height;
			int boxWidth = rect.Width;

			int bytesComputed = 0;
			double popBright = 0;
			int threshBright = 0;

			// About 20 rows are sampled, and every column of a sampled row is read. A height of
			// 100 gives a step of 5 (rows 0, 5, ..., 95), while heights under 40 use every row.
			int modulo = rect.Height / 20;
			if (modulo < 1) modulo = 1;

			for (int row = 0; row < boxHeight;)
			{
				for (int col = 0; col < boxWidth; col++)
				{
					bytesComputed++;

					// The extracted buffer is packed, so the row offset uses boxWidth rather than
					// the image width.
					int indexCurPixel = (row * boxWidth + col) * 4;
					byte bVal = bytes[indexCurPixel++];
					byte gVal = bytes[indexCurPixel++];
					byte rVal = bytes[indexCurPixel++];
					_ = bytes[indexCurPixel++];

					byte max = bVal;
					if (gVal > max)
						max = gVal;
					if (rVal > max)
						max = rVal;
					popBright += max;
					if (max > thresholdForSecondMethod)
						threshBright++;
				}
				row += modulo;
			}

			// When nothing is sampled, bytesComputed is 0 and both results are NaN.
			var avgBright = popBright / (bytesComputed * (double)255);
			var threshBrightRatio = (double)threshBright / (double)bytesComputed;

			return (avgBright, threshBrightRatio);
		}
	}
}
