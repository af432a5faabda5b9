/*
 * Splits a surfometer working area into a header band (day names and stars, 12% of the height), a
 * chart area below it, a left legend column and day columns. It does this twice, once in device
 * pixels and once in density-independent units. BiSurfometerScreenLayout.Create builds both
 * SurfometerScreenLayout instances. ComputeSurfoWidth repeats the width rules for callers that
 * hold only a logical size.
 */
using Obviria.Core;

namespace MELNERIO.Mobile.Business
{
    public class BiSurfometerScreenLayout
    {
        public SurfometerScreenLayout Pixel;
        public SurfometerScreenLayout Logic;

        /// <summary>
        /// The logical size is the pixel size divided by dpiMultiplicator and truncated, e.g.
        /// 1080×1920 at 2.0 gives 540×960.
        /// </summary>
        public static BiSurfometerScreenLayout Create(Size2D workingAreaPixel, double dpiMultiplicator)
        {
            var retVal = new BiSurfometerScreenLayout();

            //The Pixel computation, with real pixels
            retVal.Pixel = SurfometerScreenLayout.Create(workingAreaPixel);

            //The Logic computation, constant size
            var workingAreaLogic = new Size2D((int)(workingAreaPixel.Width / dpiMultiplicator), (int)(workingAreaPixel.Height / dpiMultiplicator));
            retVal.Logic = SurfometerScreenLayout.Create(workingAreaLogic);

            return retVal;
        }

        public static (float surfoDayWidth, float legendWidth) ComputeSurfoWidth(Size2DF workingAreaLogic)
        {
            float surfoDayWidth, legendWidth;
            var WorkingAreaHeight = workingAreaLogic.Height;
            var headerHeight = WorkingAreaHeight * 0.12f;
            var chartHeight = WorkingAreaHeight - headerHeight;
            // Landscape is when the width exceeds 1.5× the height; days are then sized from the
            // chart height, e.g. height 400 gives chart 352, day 134.9 and legend 63.0.
            if (workingAreaLogic.Width > WorkingAreaHeight * 1.5)
            {
                surfoDayWidth = chartHeight * 115f / 300f;
                legendWidth = surfoDayWidth * 0.43f + 5f;
            }
            else
            {
                // Otherwise exactly two days share the width beside a legend truncated to whole
                // units, e.g. chart 352 gives legend 29, so a width of 300 gives a day of 135.5.
                legendWidth = (int)(chartHeight * 25f / 300f);
                surfoDayWidth = (workingAreaLogic.Width - legendWidth) / 2f;
            }

            return (surfoDayWidth, legendWidth);
        }
    }

    public class SurfometerScreenLayout
    {
        private float _SurfoHeight;
        private float _SurfoDayWidth;
        private float _LegendWidth;
        private Size2DF _WorkingArea;
        private float _NumberOfSurfDaysInView;
        private float _BigFontSizePixel;

        #region Accessors
        public float SurfoHeight { get { return _SurfoHeight; } }
        public float SurfoDayWidth { get { return _SurfoDayWidth; } set { _SurfoDayWidth = value; } }
        public float LegendWidth { get { return _LegendWidth; } }
        private float BigFontSizePixel { set { _BigFontSizePixel = value; } }
        public float DayNameBandHeight { get { return (_WorkingArea.Height * 0.12f) / 2; } } //6%
        public float StarsBandHeight { get { return DayNameBandHeight; } }//6%
        #endregion

        public static SurfometerScreenLayout Create(Size2DF workingArea)
        {
            var retVal = new SurfometerScreenLayout();

            // _WorkingArea must be set first, because HeaderHeight reads it through
            // DayNameBandHeight.
            retVal._WorkingArea = workingArea;
            retVal._SurfoHeight = workingArea.Height - retVal.HeaderHeight;

            float numberOfSurfDaysInView;
            if (workingArea.Width > workingArea.Height * 1.5)
            {
                retVal._SurfoDayWidth = retVal._SurfoHeight * 115f / 300f;
                retVal._LegendWidth = retVal._SurfoDayWidth * 0.43f + 5f;
                // May be fractional, e.g. width 1000 with legend 63 and day 134.9 gives about 6.9
                // days.
                numberOfSurfDaysInView = (workingArea.Width - retVal._LegendWidth) / retVal.SurfoDayWidth;
            }
            else
            {
                retVal._LegendWidth = (int)(retVal._SurfoHeight * 25f / 300f);
                // The day width is truncated, then the legend takes the remainder so that two days
                // plus the legend fill the width, e.g. width 300 and height 600 give legend 44,
                // day 128, then legend 300-256=44.
                retVal.SurfoDayWidth = (int)((workingArea.Width - retVal._LegendWidth) / 2f);

                retVal._LegendWidth = workingArea.Width - 2 * retVal.SurfoDayWidth;

                // Adds one to the legend only if float rounding leaves the sum short of the width.
                if (retVal.SurfoDayWidth * 2 + retVal._LegendWidth < workingArea.Width)
                    retVal._LegendWidth ++;
                numberOfSurfDaysInView = 2;
            }

            retVal._NumberOfSurfDaysInView = numberOfSurfDaysInView;

            retVal.BigFontSizePixel = retVal.DayNameBandHeight * 0.35f;

            return retVal;
        }

        public float HeaderHeight { get { return StarsBandHeight + DayNameBandHeight; } }
        /// <summary>
        /// Equals the working-area height, since _SurfoHeight is that height minus the header.
        /// </summary>
        public float TotalHeight { get { return StarsBandHeight + DayNameBandHeight + _SurfoHeight; } }

    }
}
