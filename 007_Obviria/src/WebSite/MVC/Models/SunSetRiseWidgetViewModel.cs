/*
 * Gives a spot's sunrise and sunset times, computed for the current UTC date in the spot's time
 * zone, and formats them as hour and minute text.
 */
using Obviria.BusinessObjects;
using Obviria.Core;
using System;

namespace Obviria.WebSite.MVC.Models
{
    public class SunSetRiseWidgetViewModel
    {
        public DateTime SunRise { get; set; }
        public DateTime SunSet { get; set; }


        public static SunSetRiseWidgetViewModel CreateFromSpot(SurfSpot spot)
        {
            SuperTimeZone timeZone = spot.TimeZoneInfo;
            // SunTimes works from the spot position and the spot's time zone. Rise and Set are
            // copied as returned.
            SunTimes st = new SunTimes(spot.Position, DateTime.UtcNow, timeZone);
            return new SunSetRiseWidgetViewModel()
            {
                SunRise = st.Rise,
                SunSet = st.Set
            };
        }

        public string SunsetText
        {
            get
            {
                // The hour is not padded but the minute is, so 6:05 shows as "6:05" and 22:25 as
                // "22:25".
                return this.SunSet.Hour + ":" + this.SunSet.Minute.ToString("00");
            }
        }
        public string SunriseText
        {
            get
            {
                return this.SunRise.Hour + ":" + this.SunRise.Minute.ToString("00");
            }
        }

        public static SunSetRiseWidgetViewModel FromFake()
        {
            SunSetRiseWidgetViewModel model = new SunSetRiseWidgetViewModel();
            // 6.43 hours is 6:25:48, so the fake model shows "6:25" for sunrise and "22:25" for
            // sunset.
            model.SunRise = DateTime.UtcNow.Date.AddHours(6.43);
            model.SunSet = DateTime.UtcNow.Date.AddHours(22.43);

            return model;
        }


    }
}
