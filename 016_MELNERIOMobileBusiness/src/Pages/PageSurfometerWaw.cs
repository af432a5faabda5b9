using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.WebSite.MVC.Models;
using Obviria.WidgetImageFactory;
using Obviria.WidgetModels;

namespace MELNERIO.Mobile.Business.Pages
{
    /// <summary>
    /// The forecast of one spot: its SurfSpotData (the surfometer), its days (tides, stars,
    /// comment), its hour-by-hour table and the sunrise and sunset. Start shows what the cache
    /// holds, then StartFromInternet downloads all four; StateChanged tells each step, from the
    /// thread that made it.
    /// </summary>
    public class PageSurfometerWaw : Page
    {
        #region Events
        public event Action StateChanged;
        #endregion

        #region Properties
        public SurfSpot Spot { get; private set; }
        public PageSurfometerState State { get; private set; }
        /// <summary>
        /// True once Start was called.
        /// </summary>
        public bool Starting { get; private set; }
        public SurfSpotData SurfSpotData { get; private set; }
        public SurfDaysContainer SurfDaysContainer { get; private set; }
        public WAWTableViewModel WAWTableViewModel { get; private set; }
        /// <summary>
        /// Today's sunrise (Item1) and sunset (Item2) at the spot.
        /// </summary>
        public (SuperDate, SuperDate) Sunsetrise { get; private set; }

        public override string Title => Spot.Name;

        public bool IsFavorite => Magma.Favorites != null && Magma.Favorites.Contains(Spot);
        #endregion

        #region Life cycle
        public PageSurfometerWaw(SurfSpot spot)
        {
            Spot = spot;
        }
        #endregion

        #region Methods
        public void SetFavorite(bool isFavorite)
        {
            if (Magma.Favorites == null || isFavorite == IsFavorite)
                return;
            if (isFavorite)
                Magma.Favorites.Add(Spot);
            else
                Magma.Favorites.Remove(Spot);
            Magma.RaiseFavoritesChanged();
            Magma.WriteFavorites();
        }

        /// <summary>
        /// Reads the cache at once (Loading, then Loaded when it held the forecast), then
        /// downloads in the background.
        /// </summary>
        public void Start()
        {
            Starting = true;
            SetState(PageSurfometerState.Loading);
            try
            {
                if (Read(uri => Magma.HttpDownloader.GetFileFromCache(uri)?.Stream))
                    SetState(PageSurfometerState.Loaded);
            }
            catch (Exception ex)
            {
                MobileLogger.LogError("PageSurfometerWaw.Start " + ex.Message);
            }
            StartFromInternet();
        }

        /// <summary>
        /// Downloads the forecast in the background: GettingFromInternet first when no forecast is
        /// shown yet, then LoadedFromInternet, or InternetServerIsDown when the server answers an
        /// error, NoInternetConnection when it can't be reached.
        /// </summary>
        public Task StartFromInternet()
        {
            if (State != PageSurfometerState.Loaded && State != PageSurfometerState.LoadedFromInternet)
                SetState(PageSurfometerState.GettingFromInternet);
            return Task.Run(() =>
            {
                try
                {
                    Read(uri => Magma.HttpDownloader.GetFileFromHttp(uri, -1).Stream);
                    SetState(PageSurfometerState.LoadedFromInternet);
                }
                catch (HttpRequestException ex)
                {
                    MobileLogger.LogError("PageSurfometerWaw.StartFromInternet " + ex.Message);
                    SetState(ex.StatusCode != null ? PageSurfometerState.InternetServerIsDown : PageSurfometerState.NoInternetConnection);
                }
                catch (Exception ex)
                {
                    MobileLogger.LogError("PageSurfometerWaw.StartFromInternet " + ex.Message);
                    SetState(PageSurfometerState.InternetServerIsDown);
                }
            });
        }

        /// <summary>
        /// Reads the four resources through open; false when the first is missing.
        /// </summary>
        bool Read(Func<Uri, Stream> open)
        {
            int fid = Spot.FID;
            Stream surfSpotData = open(MELNERIOUrls.GetSurfSpotDataUri(fid));
            if (surfSpotData == null)
                return false;
            var data = SurfSpotDataSerializer2000.ReadSurfSpotData(new StreamReader(surfSpotData, Encoding.UTF8));
            var days = MELNERIOXmlParser.ParseMELNERIOSpotXml(open(MELNERIOUrls.GetSpotDaysUri(fid)));
            var table = WAWTableViewModel.FromJSon(ReadText(open(MELNERIOUrls.GetWAWTableUri(fid))));
            table?.SetTableToAllDays();
            var sun = ObviriaJSonSerializer.Deserialize<SunSetRiseWidgetViewModel>(ReadText(open(MELNERIOUrls.GetSunSetRiseUri(fid))));

            // The forecast's own spot: the map hands in a spot with only its name, FID and short name.
            var timeZone = new SuperTimeZone(data.SurfSpot.TimeZoneIana, data.SurfSpot.TimeZoneWindows);
            SurfSpotData = data;
            SurfDaysContainer = days;
            WAWTableViewModel = table;
            Sunsetrise = (SuperDate.FromLocalDate(timeZone, sun.SunRise), SuperDate.FromLocalDate(timeZone, sun.SunSet));
            return true;
        }

        static string ReadText(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        void SetState(PageSurfometerState state)
        {
            State = state;
            StateChanged?.Invoke();
        }
        #endregion
    }
}
