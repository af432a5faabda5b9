/*
 * Holds a GenBitmap; Dispose releases it and clears the reference, so a second Dispose does
 * nothing.
 */
using GenDrawing;
using System;

namespace MELNERIO.Mobile.Business
{
    public class GenBitmapResizable : IDisposable
    {
        public GenBitmap Bitmap { get; private set; }

        public void Dispose()
        {
            if (Bitmap != null)
                Bitmap.Dispose();

            Bitmap = null;
        }
    }
}
