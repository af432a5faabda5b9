/*
 * A heading row that holds only a title text and has no image URI.
 */
using System;

namespace MELNERIO.Mobile.Business.Pages
{
    public class PageZoneItemJustTitle : PageZoneItemBase
    {
        public PageZoneItemJustTitle(String title)
            : base(title, null)
        {
        }

    }
}
