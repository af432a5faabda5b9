namespace MELNERIO.Mobile.Business.Pages
{
    /// <summary>
    /// A row that opens a page of the app by class name (assembly-qualified, with a parameterless
    /// constructor).
    /// </summary>
    public class PageItemCustom : PageZoneItemBase
    {
        public string PageClass { get; private set; }

        public PageItemCustom(string text, string pageClass)
            : base(text, null)
        {
            PageClass = pageClass;
        }
    }
}
