/*
 * Immutable pair of a swell series and a wind flow. FromSurfSpotData fills it with the spot data's
 * mixed filtered swell and the wind extracted from its mixed weather, so the swell is null when no
 * filtered swell exists.
 */
using ReefExplorer;

namespace Obviria.BusinessObjects
{
    public class SwellAndWind
    {
        public SwellAndWind(Swell swell, WindFlow windFlow)
        {
            _Swell = swell;
            _Wind = windFlow;
        }

        public static SwellAndWind FromSurfSpotData(SurfSpotData data)
        {
            Swell swell = data.MixedSwellFiltered;
            WindFlow wind = data.MixedWeather.ExtractWind();
            SwellAndWind result = new SwellAndWind(swell, wind);
            return result;
        }

        private readonly Swell _Swell;
        private readonly WindFlow _Wind;

        public Swell Swell
        {
            get { return _Swell; }
        }

        public WindFlow Wind
        {
            get { return _Wind; }
        }
    }
}
