/*
 * Shades night on the time axis: it computes sunrise and sunset for the spot's position in the
 * Paris time zone, maps both to screen x through the projection, and fills translucent black to
 * the left of sunrise and to the right of sunset. Draw adds nothing.
 */
using Obviria.BusinessObjects;
using GenDrawing;
using Obviria.Core;
using Obviria.WidgetImageFactory;

namespace Obviria.WidgetImageFactoryDNS
{
    class LayerNight : SurfoLayer
    {
        public SurfSpotData AllData { get; set; }

        public LayerNight(SurfSpotData allData, SurfoLayerGraphics surfoCanvas) : base(surfoCanvas)
        {
            AllData = allData;
        }
        public override void Draw()
        {

        }
        public override void DrawBackground()
        {
            SuperTimeZone Tz = SuperTimeZone.Paris;
            // Only the projection's last date is used, so one band before sunrise and one after
            // sunset cover the whole view.
            SunTimes sunTimes = new SunTimes(AllData.SurfSpot.Position, Projection.LastDate.UtcDate, Tz);
            SuperDate SuperRise = SuperDate.FromLocalDate(Tz, sunTimes.Rise);
            SuperDate SuperSet = SuperDate.FromLocalDate(Tz, sunTimes.Set);

            float rise = Projection.ToScreenX(SuperRise);
            float set = Projection.ToScreenX(SuperSet);
            Graphics.FillRectangle(new Rectangle2DF(0, 0, rise, ClientRectangle.Bottom), GenColor.FromArgb(40, GenColor.Black));
            Graphics.FillRectangle(new Rectangle2DF(set, 0, ClientRectangle.Right - set, ClientRectangle.Bottom), GenColor.FromArgb(40, GenColor.Black));
        }
    }
}
