/*
 * Base for pages that load their data, then render it as bitmaps.
 */
using GenDrawing;
using Obviria.Core;

namespace MELNERIO.Mobile.Business.Pages
{
    public abstract class DrawingPage : Page
    {
        public abstract bool Start(bool fake);
        public abstract GenBitmap OnDraw(Size2D size);
    }
}
