/*
 * Immutable wind sample built from a heading in degrees, a force and a forecast time; the heading
 * is stored as an Angle made with Angle.FromDeg.
 */
using System;
using ReefExplorer;
using Obviria.Core;

namespace Obviria.BusinessObjects
{
    [System.Diagnostics.DebuggerDisplay("{ToDebugString()}")]
    public class WindItem
    {
        private Angle _WindHeading;
        public Angle WindHeading => _WindHeading;
        private float _Force;
        public float Force => _Force;
        private DateTime _ForecastTime;
        public DateTime ForecastTime => _ForecastTime;

        public WindItem(float windHeadingDegree, float force, DateTime forecastTime)
        {
            _WindHeading = Angle.FromDeg(windHeadingDegree);
            _Force = force;
            _ForecastTime = forecastTime;
        }
    }
}
