using System;

namespace Obviria.Core
{
    /// <summary>
    /// Sunrise and sunset at a position, for the local day (in timeZone) of a UTC instant, by the
    /// sunrise equation (upper limb with refraction, 0.833° under the horizon). Rise and Set are
    /// local times of timeZone. Where the sun does not rise or set that day, both fall on solar noon
    /// (polar night) or half a day either side of it (midnight sun).
    /// </summary>
    public class SunTimes
    {
        static readonly DateTime J2000 = new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc);

        public DateTime Rise { get; private set; }

        public DateTime Set { get; private set; }

        public SunTimes(LatLon position, DateTime utcDate, SuperTimeZone timeZone)
        {
            DateTime localDay = timeZone.ConvertFromUtc(DateTime.SpecifyKind(utcDate, DateTimeKind.Utc)).Date;
            double n = Math.Round((DateTime.SpecifyKind(localDay.AddHours(12), DateTimeKind.Utc) - J2000).TotalDays) + 0.0008;
            double meanSolarNoon = n - position.Longitude / 360.0;
            double m = (357.5291 + 0.98560028 * meanSolarNoon) % 360;
            double mRad = m * Math.PI / 180;
            double center = 1.9148 * Math.Sin(mRad) + 0.02 * Math.Sin(2 * mRad) + 0.0003 * Math.Sin(3 * mRad);
            double lambdaRad = ((m + center + 180 + 102.9372) % 360) * Math.PI / 180;
            double transit = meanSolarNoon + 0.0053 * Math.Sin(mRad) - 0.0069 * Math.Sin(2 * lambdaRad);
            double sinDeclination = Math.Sin(lambdaRad) * Math.Sin(23.4397 * Math.PI / 180);
            double cosDeclination = Math.Cos(Math.Asin(sinDeclination));
            double latRad = position.Latitude * Math.PI / 180;
            double cosHourAngle = (Math.Sin(-0.833 * Math.PI / 180) - Math.Sin(latRad) * sinDeclination) / (Math.Cos(latRad) * cosDeclination);
            double hourAngleDays = Math.Acos(Math.Max(-1, Math.Min(1, cosHourAngle))) / (2 * Math.PI);

            Rise = timeZone.ConvertFromUtc(J2000.AddDays(transit - hourAngleDays));
            Set = timeZone.ConvertFromUtc(J2000.AddDays(transit + hourAngleDays));
        }
    }
}
