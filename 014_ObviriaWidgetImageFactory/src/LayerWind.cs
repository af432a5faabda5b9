/*
 * Draws the translucent wind bar and, outside legend mode, one arrow per wind forecast time, but
 * only when the spot has an offshore heading. Each arrow is rotated to the wind heading and sized
 * by Beaufort force and by the on-screen width of an hour. VentCalculateur colors it from the
 * heading relative to the offshore heading, and the arrow is labeled with its Beaufort number. The
 * arrow polygon is a static path shared by every instance and built on first use.
 * LayerTimeBaseline also uses this file's hour-based fade.
 */
using System.Linq;
using GenDrawing;
using ReefExplorer;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreUnits;

namespace Obviria.WidgetImageFactory {
    class LayerWind : SurfoLayer {
        private WeatherItemFlow _Weather;

        public int WindBarHeight { get; set; }
        public int WindBarPositionY { get; set; }
        /// <summary>
        /// Holds Angle.Empty when no heading was given, which turns off every arrow.
        /// </summary>
        private Angle _OffshoreWindHeading;
        /// <summary>
        /// Shared by all instances and by every caller of DrawFlecheVent. It is built lazily on the
        /// first arrow and can be replaced through ArrowPath.
        /// </summary>
        private static GenGraphics.GenPath _ArrowPath;

        static public GenGraphics.GenPath ArrowPath {
            get { return _ArrowPath; }
            set { _ArrowPath = value; }
        }

        internal LayerWind(SurfoLayerGraphics canvas, WeatherItemFlow weather, int windBarPositionY, int windBarHeight, Angle? offshoreWindHeading) :
            base(canvas) {
            WindBarHeight = windBarHeight;
            WindBarPositionY = windBarPositionY;
            _Weather = weather;
            if (offshoreWindHeading.HasValue == false)
                _OffshoreWindHeading = Angle.Empty;
            else
                _OffshoreWindHeading = offshoreWindHeading.Value;
        }

        public override void Draw() {
            SurfProjection projection = this.Projection;
            Rectangle2D clientRectangle = this.ClientRectangle;
            SuperTimeZone timeZone = Projection.TimeZoneInfo;

            Rectangle2DF rectangle = new Rectangle2DF(
                clientRectangle.Left,
                clientRectangle.Top + WindBarPositionY - 1,//a bit higher for rounded
                clientRectangle.Width + 1,//a little broader for rounded -- otherwise when I adjust size it doesnt fit
                WindBarHeight//some rounding in the number.
                );

            // The bar is filled in legend mode too; only the arrows are skipped there.
            this.Graphics.FillRectangle(rectangle, GenColor.FromArgb(150, GenColor.White));

            if (this._SurfoLayerGraphics.IsLegend)
                return;
            if (_OffshoreWindHeading.IsEmpty == false) {
                // Arrow centers sit mid-bar. With height 30 and position 40 this gives Top + 55;
                // the halving is integer, so a height of 31 also adds 15.
                float ballPositionY = clientRectangle.Top + WindBarHeight / 2 + WindBarPositionY;
                WindFlow windFlow = _Weather.ExtractWind();
                // At ZoomX 1 or less the flow goes through MakeOnly3Hours. At that zoom the
                // opacity rule hides hours that are not multiples of 3 anyway.
                if (this.ZoomX <= 1 && windFlow != null)
                    windFlow.MakeOnly3Hours();
                if (windFlow != null && windFlow.Count > 0) {
                    WindItem item0 = windFlow.First();
                    // Pixel width of one hour, measured from the first item's time. Every arrow in
                    // the flow is sized from this single value.
                    float pixelsBetween3H = projection.ToScreenX(SuperDate.FromUtcDate(timeZone, item0.ForecastTime + new System.TimeSpan(1, 0, 0))) - projection.ToScreenX(SuperDate.FromUtcDate(timeZone, item0.ForecastTime));
                    
                    foreach (WindItem item in windFlow) {
                        SuperDate superDate = SuperDate.FromUtcDate(timeZone, item.ForecastTime);

                        float positionXc = projection.ToScreenX(superDate);
                        // Uses the hour of ForecastTime as given, whereas the baseline labels use
                        // the local hour.
                        float opacity = ComputeOpacityDependingOnHour(item.ForecastTime.Hour, ZoomX);
                        if (opacity > 0) {
                            bool bratavanGaldetraDesign = _SurfoLayerGraphics.Options.Has(SurfometerOptions.BRATAVAN_GALDETRA_DESIGN);
                            LayerWind.DrawFlecheVent(this.Graphics, new Point2DF(positionXc, ballPositionY), this._OffshoreWindHeading, item,
                                pixelsBetween3H, clientRectangle.Left, clientRectangle.Right,
                                opacity, bratavanGaldetraDesign);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Multiples of 3 get full opacity. Other hours get (zoomX - 1) / 2 clamped to 0..1: 0 at
        /// zoom 1, 0.5 at zoom 2, and 1 from zoom 3 upward.
        /// </summary>
        internal static float ComputeOpacityDependingOnHour(int itemHour, float zoomX) {
            float fadeHour;
            if (itemHour % 3 == 0)
                fadeHour = 1;
            else {
                fadeHour = (zoomX - 1.0f) / 2.0f;
                if (fadeHour < 0)
                    fadeHour = 0;
                if (fadeHour > 1)
                    fadeHour = 1;
            }
            return fadeHour;
        }

        public static void DrawFlecheVent(
            GenGraphics graphics,
            Point2DF positionPixel, Angle offshoreWindHeading, WindItem item,
            float pixelsBetween3H,
            float leftOfCanvas, float rightOfCanvas, float opacity, bool bratavanGaldetraDesign) {
            VentCalculateur ventCalc = new VentCalculateur(offshoreWindHeading);

            WindSpeed windForce = WindSpeed.FromMeterPerSecond(item.Force);
            float scaleRatio = ComputeWindArrowScaling(windForce);
            // The hour width divided by 25, clamped to 0.75..2. A width of 40 gives 1.6, and 10
            // gives 0.75.
            float sizeScale = pixelsBetween3H / 25f;
            if (sizeScale > 2) sizeScale = 2;
            if (sizeScale < .75f) sizeScale = .75f;
            float offshoreness = ventCalc.GetWindOffShore(item.WindHeading);
            VentCalculateur.WindColor ventColor = ventCalc.GetWindColor(item.WindHeading, windForce);

            Angle windHeadingTransformedToTopOrTail = item.WindHeading;

            if (_ArrowPath == null) {
                Point2DF[] points = new Point2DF[] {
                    new Point2DF(15.5f, 0),
                    new Point2DF(30, 14),
                    new Point2DF(23, 14),
                    new Point2DF(23, 29),
                    new Point2DF(8, 29),
                    new Point2DF(8, 14),
                    new Point2DF(1, 14),
                    new Point2DF(15.5f, 0),
                };
                // Shifts the closed outline (its first point is repeated) by its center 15.5,
                // 14.5, so that rotation and scaling pivot on positionPixel.
                for (int n = 0; n < points.Length; n++)
                    points[n] = new Point2DF(points[n].X - 15.5f, points[n].Y - 14.5f);
                _ArrowPath = new GenGraphics.GenPath(points, true);
            }
            float angle = (float)windHeadingTransformedToTopOrTail.Degree;
            GenColor color = VentCalculateur.WindColorToWindColor(ventColor);
            // Replaces the wind color's alpha with the opacity, so 0.5 gives 127.
            color = GenColor.FromArgb((byte)(opacity * 255), color);

            float wScale = scaleRatio * sizeScale;
            // Rough arrow extent, used to skip arrows lying wholly left or right of the canvas.
            float wBallSize = 30 * wScale;

            if (positionPixel.X + wBallSize < leftOfCanvas)
                return;
            if (positionPixel.X - wBallSize > rightOfCanvas)
                return;

            // Each branch pops the transform before drawing text, so the Beaufort number is
            // upright and not scaled by wScale.
            graphics.PushTransformTranslateRotateScale(positionPixel, angle, new Point2DF(wScale, wScale));
            graphics.FillPolygon(_ArrowPath, color);

            // In this design the outline is a luminance-faded copy of the fill color, and the text
            // is black at full opacity times the hour opacity, drawn 1 unit higher. Otherwise the
            // outline is black and the text alpha tops out at 150.
            if (bratavanGaldetraDesign) {
                GenColor black = GenColor.FromArgb((byte)(opacity * 255), GenColor.Black);
                color = color.FadeLuminance(0.7f);
                graphics.DrawLines(_ArrowPath, color, 1.5f);

                graphics.PopTransform();

                string txt = windForce.Beaufort.ToString();
                positionPixel = positionPixel.Offset(0, -1);
                graphics.DrawText(txt, CharteGraphique.FontName, 8 * sizeScale, GenColor.FromArgb((byte)(255 * opacity), 0, 0, 0), positionPixel, false, GenStringAlignment.Center, GenStringAlignment.Center);
            }
            else {
                GenColor black = GenColor.FromArgb((byte)(opacity * 255), GenColor.Black);
                graphics.DrawLines(_ArrowPath, black, 1.8f);
                graphics.PopTransform();

                string txt = windForce.Beaufort.ToString();
                graphics.DrawText(txt, "Arial", 8 * sizeScale, GenColor.FromArgb((byte)(150 * opacity), 0, 0, 0), positionPixel, false, GenStringAlignment.Center, GenStringAlignment.Center);
            }
        }

        /// <summary>
        /// Maps Beaufort force linearly: 0 gives 0.5, 3 gives about 0.83, and 7 or more gives about
        /// 1.27.
        /// </summary>
        public static float ComputeWindArrowScaling(WindSpeed ventForce) {

            float maxForce = 7;
            float windForce01 = ventForce.Beaufort / maxForce;
            if (windForce01 > 1)
                windForce01 = 1;
            return 0.5f + windForce01 / 1.3f;

        }
    }
}
