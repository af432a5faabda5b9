/*
 * Moves a map view's center and zoom level from the state it was created with toward a target over
 * a fixed time, timed by a stopwatch that starts in the constructor. Callers read CurrentPosition
 * and CurrentLevel on each frame until IsFinished is true. Both read the same clamped progress
 * ratio, which can be reshaped by a quadratic ease-in-out curve when IsEaseInOut is set.
 */
using System;
using System.Diagnostics;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.CoreGeo;

namespace Obviria.Charting
{
    class ChartAnimation
    {
        public double StartLevel { get; set; }
        public double EndLevel { get; set; }

        public LatLon StartPosition { get; set; }
        public LatLon EndPosition { get; set; }

        public Stopwatch Stopwatch { get; set; }
        public TimeSpan Duration { get; set; }

        public bool IsEaseInOut { get; set; }

        /// <summary>
        /// -1 marks an unset endLevel or durationMs. The duration then defaults to 500 ms, and a -1
        /// level or an empty endPosition keeps the current value, so passing only a position pans
        /// without zooming.
        /// </summary>
        public ChartAnimation(GeoView currentState, LatLon endPosition, double endLevel = -1, float durationMs=-1)
        {
            if (durationMs == -1) durationMs = 500;
            
            StartPosition = currentState.Center;
            StartLevel = currentState.Level;


            if (endPosition.IsEmpty)
            {
                endPosition = StartPosition;
            }
            EndPosition = endPosition;

            if(endLevel == -1)
            {
                endLevel = StartLevel;
            }
            EndLevel = endLevel;

            // The clock starts here, so progress counts from construction and not from the first
            // read.
            Stopwatch = Stopwatch.StartNew();
            Duration = TimeSpan.FromMilliseconds(durationMs);
        }

        public bool IsFinished
        {
            get
            {
                return this.Coef >= 1;
            }
        }

        /// <summary>
        /// Elapsed time divided by Duration, clamped to 0..1; with a 500 ms duration, 250 ms gives
        /// 0.5 and 700 ms gives 1.
        /// </summary>
        double Coef
        {
            get
            {
                double ratio = Stopwatch.Elapsed.TotalMilliseconds / Duration.TotalMilliseconds;
                if (ratio < 0) ratio = 0;
                if (ratio > 1) ratio = 1;
                return ratio;
            }
        }

        /// <summary>
        /// Both branches give 0.5 at t=0.5, so the curve has no jump; t=0.25 gives 0.125 and t=0.75
        /// gives -1+2.5*0.75=0.875.
        /// </summary>
        double EaseInOut(double t)
        {
            if (t < 0.5)
            {
                return 2 * t * t;
            }
            else
            {
                return -1 + (4 - 2 * t) * t;
            }
        }

        public double CurrentLevel
        {
            get
            {
                double coef = Coef;
                if (IsEaseInOut)
                {
                    coef = EaseInOut(Coef);
                }
                // Linear blend of the two levels: from 10 to 14 with coef 0.25 gives
                // 10*0.75+14*0.25=11.
                return StartLevel * (1 - coef) + EndLevel * coef;
            }
        }

        public LatLon CurrentPosition
        {
            get
            {
                double coef = Coef;
                if (IsEaseInOut)
                {
                    coef = EaseInOut(Coef);
                }
                // The coefficient is narrowed to float because Interpolate takes a float.
                return StartPosition.Interpolate(EndPosition, (float)coef);
            }
        }
    }
}
