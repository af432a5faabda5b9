using System;
using GenDrawing;

namespace MELNERIO.Mobile.Business.Pages
{
    /// <summary>
    /// A row of the zones list: its text, and the image shown beside it (by address, or already
    /// drawn in Bitmap).
    /// </summary>
    public abstract class PageZoneItemBase
    {
        public string Text { get; private set; }

        public Uri TileImageUri { get; protected set; }

        public GenBitmap Bitmap { get; set; }

        protected PageZoneItemBase(string text, Uri imageUri)
        {
            Text = text;
            TileImageUri = imageUri;
        }
    }
}
