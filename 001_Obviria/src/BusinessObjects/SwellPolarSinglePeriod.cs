using ReefExplorer;

namespace Obviria.BusinessObjects
{
    /// <summary>
    /// The polar of one swell period: slot i holds the height fraction at the spot for an offshore
    /// swell coming from i × DirectionResolution degrees (0 where no run was made).
    /// </summary>
    public class SwellPolarSinglePeriod
    {
        public Angle DirectionResolution { get; private set; }

        public float[] InsideSwellHeightPercentages { get; private set; }

        public SwellPolarSinglePeriod(Angle directionResolution, float[] insideSwellHeightPercentages)
        {
            DirectionResolution = directionResolution;
            InsideSwellHeightPercentages = insideSwellHeightPercentages;
        }

        /// <summary>
        /// The largest fraction and the offshore direction that gives it.
        /// </summary>
        public float GetMaximumPercentage(out Angle direction)
        {
            int best = 0;
            for (int i = 1; i < InsideSwellHeightPercentages.Length; i++)
            {
                if (InsideSwellHeightPercentages[i] > InsideSwellHeightPercentages[best]) best = i;
            }
            direction = Angle.FromDeg(best * DirectionResolution.Degree360);
            return InsideSwellHeightPercentages[best];
        }

        /// <summary>
        /// Fraction for any offshore direction, linear between the two nearest slots.
        /// </summary>
        public float GetPercentage(Angle direction)
        {
            int n = InsideSwellHeightPercentages.Length;
            double slot = direction.Degree360 / DirectionResolution.Degree360;
            int i0 = (int)System.Math.Floor(slot);
            float coef = (float)(slot - i0);
            return InsideSwellHeightPercentages[i0 % n] * (1 - coef) + InsideSwellHeightPercentages[(i0 + 1) % n] * coef;
        }
    }
}
