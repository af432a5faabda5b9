/*
 * Abstract base for pages: subclasses supply Title and call OnChanged to raise Changed, which does
 * nothing without subscribers.
 */
using MELNERIO.Mobile.Business;

namespace MELNERIO.Mobile.Business.Pages
{
    public abstract class Page
    {
        public abstract string Title { get; }

        public event ChangedEventHandler Changed;
        protected void OnChanged()
        {
            if (Changed != null)
                Changed();
        }
    }
}
