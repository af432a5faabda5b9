/*
 * Formats values for French display: a number with one decimal plus optional unit, or "-" when
 * DataMatrix.IsNoData flags it, and a duration as truncated hours below 48, otherwise days.
 */
using System;

namespace Obviria.Core
{
    public class Formatteur
    {
        public static string Formatte(float value, string unit)
        {
            string v = DataMatrix.IsNoData(value) ? "-" : string.Format("{0:0.0}", value);
            if (!string.IsNullOrEmpty(unit))
                v+=unit;
            return v;
        }

        public static string FormatteDuration(TimeSpan span)
        {
            if (span.TotalHours < 48)
                return string.Format("{0} heures.", (int)span.TotalHours);
            return string.Format("{0} jours.", (int)span.TotalDays);
        }
    }
}
