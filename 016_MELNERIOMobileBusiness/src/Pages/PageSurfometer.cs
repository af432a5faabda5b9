namespace MELNERIO.Mobile.Business.Pages
{
    /// <summary>
    /// The surfometer page of the builds without the 2022 surfometer (see CompilationOptions).
    /// </summary>
    public class PageSurfometer : Page
    {
        SurfSpot _Spot;

        public PageSurfometer(SurfSpot spot)
        {
            _Spot = spot;
        }

        public override string Title => _Spot.Name;
    }
}
