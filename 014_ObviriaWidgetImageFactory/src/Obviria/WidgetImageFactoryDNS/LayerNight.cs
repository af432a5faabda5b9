/*
 * Darkens the forecast before sunrise and after sunset with black at alpha 40. Sun times are
 * computed for the spot's position on the projection's last date, in the Paris time zone.
 */
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.GenDrawing;
using Obviria.WidgetImageFactory;
using Obviria.CoreGeo;
using static Obviria.Core.Data.Logger;

namespace Obviria.WidgetImageFactoryDNS
{
    internal class LayerNight : SurfoLayer
    {
        public SurfSpotData AllData { get; set; }

        public LayerNight(SurfSpotData allData, SurfoLayerGraphics surfoCanvas)
            : base(surfoCanvas)
        {
            AllData = allData;
        }

        public override void Draw()
        {

        }
        public override void DrawBackground()
        {
            SuperTimeZone tz = SuperTimeZone.Paris;
            // Rise and Set are local times in tz, hence FromLocalDate. Left shading runs from 0 to
            // sunrise, and right shading from sunset to the client's right edge.
            SunTimes sunTimes = new SunTimes(AllData.SurfSpot.Position, Projection.LastDate.UtcDate, tz);
            SuperDate sunrise = SuperDate.FromLocalDate(tz, sunTimes.Rise);
            SuperDate sunset = SuperDate.FromLocalDate(tz, sunTimes.Set);

            float sunriseX = Projection.ToScreenX(sunrise);
            float sunsetX = Projection.ToScreenX(sunset);

            Graphics.FillRectangle(new Rectangle2DF(0, 0, sunriseX, ClientRectangle.Bottom), GenColor.FromArgb((byte)40, GenColor.Black));
            Graphics.FillRectangle(new Rectangle2DF(sunsetX, 0, ClientRectangle.Right - sunsetX, ClientRectangle.Bottom), GenColor.FromArgb((byte)40, GenColor.Black));
        }
    }
}
