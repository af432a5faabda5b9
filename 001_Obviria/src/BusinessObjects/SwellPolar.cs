using System;
using System.Collections.Generic;
using System.Linq;

using Obviria.Core;
using ReefExplorer;

namespace Obviria.BusinessObjects
{
    /// <summary>
    /// Transfer function of a surf spot, from a 360° SWAN analysis: for each swell period and
    /// offshore direction, the fraction of the offshore height that reaches the spot.
    /// </summary>
    public class SwellPolar
    {
        List<SwellPolarItem> _Items;

        public int SurfSpotFID { get; private set; }

        public int DataModelFID { get; private set; }

        /// <summary>
        /// Periods of the runs, in ascending order.
        /// </summary>
        public float[] Periods { get; private set; }

        public Dictionary<float, SwellPolarSinglePeriod> Polars { get; private set; }

        /// <summary>
        /// items hold the height at the spot of runs made with an offshore height of
        /// referenceHeight; they are turned into fractions of it.
        /// </summary>
        public SwellPolar(int surfSpotFID, int dataModelFID, LatLon position, float referenceHeight, Angle directionIncrement, List<SwellPolarItem> items)
        {
            SurfSpotFID = surfSpotFID;
            DataModelFID = dataModelFID;
            _Items = items;
            foreach (var item in items)
            {
                item.SwellHeightPercentage /= referenceHeight;
            }

            Periods = items.Select(i => i.SwellPeriod).Distinct().OrderBy(p => p).ToArray();
            Polars = new Dictionary<float, SwellPolarSinglePeriod>();
            int slots = (int)Math.Round(360.0 / directionIncrement.Degree360);
            foreach (float period in Periods)
            {
                float[] percentages = new float[slots];
                foreach (var item in GetPointsForPeriod(period))
                {
                    percentages[(int)Math.Round(item.OutsideSwellDirection.Degree360 / directionIncrement.Degree360) % slots] = item.SwellHeightPercentage;
                }
                Polars[period] = new SwellPolarSinglePeriod(directionIncrement, percentages);
            }
        }

        /// <summary>
        /// The points of one period, by offshore direction.
        /// </summary>
        public List<SwellPolarItem> GetPointsForPeriod(float period)
        {
            return _Items.Where(i => i.SwellPeriod == period).OrderBy(i => i.OutsideSwellDirection.Degree360).ToList();
        }

        /// <summary>
        /// The offshore swell as it reaches the spot: its height times the fraction for its
        /// direction, linear between the two nearest periods (the end periods outside them), and
        /// that fraction as MagnetCoef.
        /// </summary>
        public SwellDefinition Apply(SwellDefinition offshoreSwell)
        {
            float percentage = 0;
            if (Periods.Length > 0)
            {
                float period = offshoreSwell.Period;
                int below = 0;
                while (below < Periods.Length - 1 && Periods[below + 1] <= period) below++;
                int above = Math.Min(below + 1, Periods.Length - 1);
                float coef = (above == below || period <= Periods[below]) ? 0 : Math.Min(1, (period - Periods[below]) / (Periods[above] - Periods[below]));
                float pBelow = Polars[Periods[below]].GetPercentage(offshoreSwell.Direction);
                float pAbove = Polars[Periods[above]].GetPercentage(offshoreSwell.Direction);
                percentage = pBelow + (pAbove - pBelow) * coef;
            }
            return new SwellDefinition(offshoreSwell.Height * percentage, offshoreSwell.Period, offshoreSwell.Direction, offshoreSwell.Spreading, percentage);
        }
    }
}
