/*
 * Holds an SKImage built from a GenBitmap's SKBitmap together with that bitmap's size; Dispose
 * releases the image but keeps Size.
 */
using System;
using SkiaSharp;
using Obviria.Core;

namespace GenDrawing
{
	public class GenImage : IDisposable
	{
		SKImage _Image;
		Size2D _Size;

		public GenImage(GenBitmap bmp)
		{
			this._Image = SKImage.FromBitmap(bmp.Image);
			this._Size = bmp.Size;
		}

		public SKImage Image
		{
			get { return _Image; }
		}

		public Size2D Size
		{
			get { return _Size; }
		}

		public void Dispose()
		{
			this._Image?.Dispose();
			this._Image = null;
		}
	}
}
