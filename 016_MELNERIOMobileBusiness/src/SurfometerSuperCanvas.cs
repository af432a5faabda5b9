/*
 * Draws a scrollable, zoomable strip of day columns for one spot's forecast, with a fixed legend
 * at the left edge. Positions are kept unzoomed in ViewPosition and scaled by ZoomX, so Zoom only
 * changes the factor while the view keeps its relative place. Draw renders the visible day slices
 * into an offscreen hardware-accelerated surface via SurfImageMaker, can keep a blurred snapshot,
 * copies the result onto the view and paints the legend over it. Changing ClientSize rebuilds the
 * pixel and logical layouts that every width and height here comes from.
 */
using GenDrawing;
using SkiaSharp;
using System;
using System.Linq;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.WidgetImageFactory;
using static Obviria.BusinessObjects.SurfometerOptions;

namespace MELNERIO.Mobile.Business
{
    public class SurfometerSuperCanvas
    {
        /// <summary>
        /// Rebuilt from the client size and dpi factor, both by the constructor and by the
        /// ClientSize setter.
        /// </summary>
        private BiSurfometerScreenLayout _Layout;
        private Size2D _ClientSize;
        private int _NumberOfDays;
        private HourMinMax _HourMinMax;
        private SuperDate _FirstDay;
        private SurfSpotData _Data;
        private double _DpiMultiplicator;

        public BiSurfometerScreenLayout Layout
        {
            get { return _Layout; }
            set { _Layout = value; }
        }

        public double ZoomX { get; private set; }

        /// <summary>
        /// Starts unzoomed with the view at the strip's left end, since ViewPosition defaults to 0.
        /// </summary>
        public SurfometerSuperCanvas(SurfSpotData data, SuperDate firstDay, Size2D clientSize, double dpiMultiplicator, int numberOfDays, HourMinMax hourMinMax)
        {
            _FirstDay = firstDay;
            _ClientSize = clientSize;
            Layout = BiSurfometerScreenLayout.Create(_ClientSize, dpiMultiplicator);
            _NumberOfDays = numberOfDays;
            _HourMinMax = hourMinMax;
            _Data = data;
            ZoomX = 1d;
            _DpiMultiplicator = dpiMultiplicator;
        }

        public void SetData(SurfSpotData data)
        {
            _Data = data;
        }

        public void SetFirstDay(SuperDate firstDay)
        {
            _FirstDay = firstDay;
        }

        public void Zoom(double zoomValue)
        {
            // The relative position must be read before ZoomX changes. E.g. with day 100, 10 days
            // and left 250, the ratio is 0.25; at zoom 2 the document is 2000 and left becomes
            // 500, so ViewPosition stays 250.
            var vRelPoint = ZoomedViewLeftPosition / ZoomedDocumentWidth;
            ZoomX = zoomValue;
            var vForcedPoint = vRelPoint * ZoomedDocumentWidth;
            ZoomedViewLeftPosition = vForcedPoint;
        }

        private GenBitmapResizable _SnapShot = new GenBitmapResizable();
        private GenBitmapResizable _BlurrySnapShot = new GenBitmapResizable();
        private GenBitmapResizable _BlurryMiniBitmap = new GenBitmapResizable();
        private GenBitmapResizable _CropBitmap = new GenBitmapResizable();

        #region Sizes
        public Size2D ClientSize
        {
            get { return _ClientSize; }
            set
            {
                _ClientSize = value;
                Layout = BiSurfometerScreenLayout.Create(_ClientSize, _DpiMultiplicator);
            }
        }

        public double LegendWidthPixel
        {
            get
            {
                return Layout.Pixel.LegendWidth;
            }
        }

        public double ZoomedDayWidth
        {
            get
            {
                return Layout.Pixel.SurfoDayWidth * ZoomX;
            }
        }

        public double ZoomedDocumentWidth
        {
            get
            {
                return ZoomedDayWidth * _NumberOfDays;
            }
        }

        double ViewPosition { get; set; }

        public double ZoomedViewLeftPosition
        {
            get
            {
                return ViewPosition * ZoomX;
            }
            set
            {
                // The checks run before and after the store, and only stop in the debugger when
                // the view rectangle leaves ±10000.
                BreakIfViewPositionDoesNotLookGood();

                // Stored unzoomed, so the getter multiplies it back by ZoomX.
                ViewPosition = value / ZoomX;

                BreakIfViewPositionDoesNotLookGood();
            }
        }

        public double ZoomedViewRightPosition
        {
            get
            {
                var retVal = ZoomedViewLeftPosition + ClientSize.Width;

                return retVal;
            }
        }

        public bool DoesViewPositionLooksGood
        {
            get
            {
                if (ZoomedViewRectangle.Left < -10000) return false;
                if (ZoomedViewRectangle.Right > 10000) return false;
                return true;
            }
        }

        public void BreakIfViewPositionDoesNotLookGood()
        {
            if (!DoesViewPositionLooksGood)
                System.Diagnostics.Debugger.Break();
        }

        public Rectangle2DF ZoomedViewRectangle
        {
            get
            {
                return new Rectangle2DF(
                    (float)ZoomedViewLeftPosition,
                    0,
                    ClientSize.Width,
                    Layout.Pixel.TotalHeight
                              );
            }
        }

        public Rectangle2DF GetDayRectangle(int dayIndex)
        {
            // The left edge uses the day width truncated to an integer times the index, while the
            // width stays fractional: a day width of 128.6 puts day 3 at 384 with width 128.6.
            var original = new Rectangle2DF(((int)ZoomedDayWidth) * dayIndex, 0, (float)ZoomedDayWidth, Layout.Pixel.TotalHeight);
            return original;
        }
        #endregion

        public (int startInView, int endInView) GetDaysInView()
        {
            // Gives the indices of the first and last day touching the view, inclusive. Day width
            // 100, left 250 and client width 400 give days 2 to 6; a right edge exactly at 600
            // ends at day 5, leaving out the day that starts there.
            double startPos = ZoomedViewLeftPosition / ZoomedDayWidth;
            double endPos = ZoomedViewRightPosition / ZoomedDayWidth;

            return ((int)Math.Floor(startPos), (int)Math.Ceiling(endPos - 1));
        }

        #region Drawing

        /// <param name="grContext">Must be grContext, as we are Hardware Accelerated</param>
        public GenBitmap Draw(GenGraphics graphicsFromView, object grContext, bool DoSnapshot = false)
        {
            // Stays null unless DoSnapshot is set; the caller owns any returned bitmap.
            GenBitmap bmp = null;

            var options = GenerateOptions();

            // All day slices are drawn into this offscreen surface first, then copied onto
            // graphicsFromView in one step.
            using (var graphics = GenGraphics.CreateHardwareAcceleratedOpenGL(ClientSize, grContext))
            {
                UnderDraw(graphics, options);

                if (DoSnapshot)
                {
                    // Blurs the just-drawn strip with a mask of 20 × the dpi factor, before the
                    // legend is added.
                    bmp = BlurSurfaceIntoBitmap(graphics.Surface as SKSurface, ClientSize, grContext as GRContext, (float)_DpiMultiplicator * 20);
                }

                graphicsFromView.DrawOtherGraphics(graphics, 1);

                var rect = new Rectangle2D(0, 0, (int)Layout.Pixel.LegendWidth, (int)Layout.Pixel.TotalHeight);
                // Debug option: blurs the strip behind the legend area, clipped to that rectangle,
                // with a mask of 8 × the dpi factor.
                if (Magma.Preferences.DebugBlurLegend)
                {
                    graphicsFromView.SaveState();
                    graphicsFromView.Clip(rect);
                    graphicsFromView.DrawBlurImage(graphics.Surface as SKSurface,
                        new Point2D(0, 0),
                        (float)_DpiMultiplicator * 8);
                    graphicsFromView.RestoreState();
                }

                // Drawn last so the legend covers the strip's left edge.
                DrawLegend(graphicsFromView, options);
            }

            return bmp;
        }

        public static GenBitmap BlurSurfaceIntoBitmap(SKSurface surface, Size2D size, GRContext grContext, float maskSize)
        {
            // The blur is drawn on a separate hardware surface and then copied into this new
            // bitmap of the same size.
            GenBitmap bmp = GenBitmap.FromSize(size, false);
            using (var graphics = GenGraphics.CreateHardwareAcceleratedOpenGL(size, grContext))
            {
                graphics.DrawBlurImage(surface,
                            new Point2D(0, 0),
                            maskSize);

                using (var gBmp = GenGraphics.FromBitmap(bmp))
                {
                    gBmp.HighQualityBitmapRendering = false;
                    gBmp.DrawOtherGraphics(graphics, 1);
                }
            }
            return bmp;
        }

        private void UnderDraw(GenGraphics graphics, SurfometerOptions options)
        {
            var daysInView = GetDaysInView();
            var legendWidth = Layout.Pixel.LegendWidth;

            var viewRectangle = ZoomedViewRectangle;

            float scaleRatio = 0f;
            // Each visible day is drawn only where it overlaps the view, as its own clipped slice.
            for (int i = daysInView.startInView; i <= daysInView.endInView; i++)
            {
                var date = _FirstDay.AddDays(i);

                var originalRectangle = GetDayRectangle(i);

                var rectOnView = originalRectangle;
                rectOnView.Intersect(viewRectangle);

                if (rectOnView.Width != 0)
                {
                    float relToViewX = rectOnView.Location.X - (float)ZoomedViewLeftPosition;

                    // Measures how much of the legend overlaps this slice from its left edge,
                    // never negative: a legend of 60 and a slice starting at x 20 give 40.
                    var widthOfLegendOnTheLeftOfThat = legendWidth - relToViewX;
                    if (widthOfLegendOnTheLeftOfThat < 0)
                        widthOfLegendOnTheLeftOfThat = 0;

                    // The visible fraction of the day maps linearly onto the hour range: with
                    // hours 7 to 21 and the slice covering 0.25 to 1.0, the maker draws 10.5 to
                    // 21.
                    var startRatio = (rectOnView.Left - originalRectangle.Left) / ZoomedDayWidth;
                    var endRatio = (rectOnView.Right - originalRectangle.Left) / ZoomedDayWidth;
                    // An empty or reversed slice only triggers a debugger stop; drawing continues.
                    if (endRatio <= startRatio)
                    {
                        System.Diagnostics.Debugger.Break();
                    }

                    var startHour = _HourMinMax.StartHour + (startRatio * (_HourMinMax.EndHour - _HourMinMax.StartHour));
                    var endHour = _HourMinMax.StartHour + (endRatio * (_HourMinMax.EndHour - _HourMinMax.StartHour));

                    var destToDrawMini = new Rectangle2D(0, 0, (int)rectOnView.Width, (int)rectOnView.Height);

                    //Design Règle Bizarre : on place toujours la barre blanche à 24 heures.
                    options.Set(SurfometerOptions.FIXED_WHITE_HOURS_BAR, true);
                    var maker = new SurfImageMaker(
                        _Data,
                        destToDrawMini,
                        firstDay: date,
                        _HourMinMax.WithNewStartHour(startHour).WithNewEndHour(endHour),
                        options,
                        (float)ZoomX,
                        widthOfLegendOnTheLeftOfThat
                        );

                    // Kept from the last drawn slice to size the separator lines; it stays 0 if no
                    // slice was drawn.
                    scaleRatio = maker.ScaleRatio;

                    // Each layer is switched on or off by a debug preference.
                    maker.LayerBackground = Magma.Preferences.DebugLayerBackground;
                    maker.LayerBaselines = Magma.Preferences.DebugLayerBaselines;
                    maker.LayerClouds = Magma.Preferences.DebugLayerClouds;
                    maker.LayerDaysAndStars = Magma.Preferences.DebugLayerDayAndStars;
                    maker.LayerSun = Magma.Preferences.DebugLayerSun;
                    maker.LayerSwell = Magma.Preferences.DebugLayerSwell;
                    maker.LayerTemperatures = Magma.Preferences.DebugLayerTemperatures;
                    maker.LayerWind = Magma.Preferences.DebugLayerWind;


                    var destInView = new Rectangle2D(0, 0, (int)rectOnView.Width, (int)rectOnView.Height);

                    // Translate, clip and draw, then pop the transform before restoring state, in
                    // reverse order of setup.
                    graphics.SaveState();
                    graphics.PushTransformTranslateScale(new Point2DF(relToViewX, 0), 1);
                    graphics.Clip(destInView);
                    maker.Draw(graphics);
                    graphics.PopTransform();
                    graphics.RestoreState();
                }
            }

            // A second pass draws a white separator at each visible day's left edge, after all
            // slices, so no slice paints over a line.
            for (int i = daysInView.startInView; i <= daysInView.endInView; i++)
            {
                var originalRectangle = GetDayRectangle(i);

                var rectOnView = originalRectangle;
                rectOnView.Intersect(viewRectangle);

                // Uses the truncated view position; a day partly scrolled past the left edge is
                // clipped, so its line lands at about x 0.
                var relToViewX = (rectOnView.Location - new Size2D((int)ZoomedViewLeftPosition, 0)).X;

                var whiteLineWidth = 1f * scaleRatio;
                graphics.DrawLine(new Point2DF(relToViewX, 0), new Point2DF(relToViewX, rectOnView.Height), GenColor.White, whiteLineWidth, false, false);
            }
        }

        private static SurfometerOptions GenerateOptions()
        {
            // Built fresh on each Draw call and shared by the strip and the legend, which
            // therefore also sees the flag UnderDraw sets.
            var options = SurfometerOptions.Default();

            options.Site = SiteKinds.App;
            options.Set(VINCENT_MARQUES_DESIGN, true);
            options.DisplayDateAndStarsInBitmap = true;

            return options;
        }
        private void DrawLegend(GenGraphics graphics, SurfometerOptions options)
        {
            // The legend is painted into its own ARGB bitmap sized legend width × total height,
            // then drawn at the origin; the bitmap is disposed afterwards.
            var legendSize = new Size2D((int)LegendWidthPixel, (int)Layout.Pixel.TotalHeight);
            using (var legendBitmap = GenBitmap.FromSize(legendSize, GenPixelFormat.Format32bppArgb))
            {
                using (var legendGraphics = GenGraphics.FromImage(legendBitmap))
                {
                    var destToDraw = new Rectangle2D(0, 0, legendSize.Width, legendSize.Height);
                    // Uses a fixed 7-to-21 hour range and the first day, with every layer turned
                    // off before DrawLegend is called.
                    var maker = new SurfImageMaker(_Data,
                        destToDraw,
                        firstDay: _FirstDay,
                        new HourMinMax(7f, 21f),
                        options,
                        (float)ZoomX,
                        0);

                    maker.LayerBaselines = false;
                    maker.LayerClouds = false;
                    maker.LayerDaysAndStars = false;
                    maker.LayerSun = false;
                    maker.LayerSwell = false;
                    maker.LayerTemperatures = false;
                    maker.LayerWind = false;
                    maker.LayerBackground = false;

                    maker.DrawLegend(legendGraphics);
                }
                graphics.DrawImage(legendBitmap, new Point2D(0, 0));
            }
        }
        #endregion
    }
}
