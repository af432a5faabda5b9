/*
 * Draws wind arrows along a horizontal bar, one per forecast item, placed by time and rotated to
 * the item's heading. Each arrow is sized by Beaufort force and horizontal zoom, coloured from the
 * offshore-heading assessment, and labelled with its Beaufort number. The arrow outline is a
 * static path built on the first DrawFlecheVent call and shared by every instance. On legend
 * canvases only the bar's translucent backing is painted. ComputeOpacityDependingOnHour is also
 * used by LayerTimeBaseline for its hour labels.
 */
using System;
using GenDrawing;
using Obviria.BusinessObjects;
using System.Linq;
using Obviria.CoreUnits;
using Obviria.Core;
using ReefExplorer;
using SkiaSharp;
using Color = GenDrawing.GenColor;
using Obviria.Core.Data;

namespace Obviria.WidgetImageFactory
{
    /// <summary>
    /// Les flèches du vent.
    /// </summary>
    public class LayerWind : SurfoLayer
    {
        WeatherItemFlow _Weather;
        public int WindBarHeight { get; set; }
        public int WindBarPositionY { get; set; }

        /// <summary>
        /// Shared by all instances; DrawFlecheVent builds it when it is null, and the ArrowPath
        /// setter can replace it.
        /// </summary>
        static GenGraphics.GenPath _ArrowPath = null;
        /// <summary>
        /// Set to Angle.Empty when no heading is given; DrawFlecheVent then keeps the default
        /// GreenAllGood colour.
        /// </summary>
        ReefExplorer.Angle _OffshoreWindHeading;

        public static GenGraphics.GenPath ArrowPath
        {
            get { return _ArrowPath; }
            set { _ArrowPath = value; }
        }

        internal LayerWind(
            SurfoLayerGraphics canvas, 
            WeatherItemFlow weather, 
            int windBarPositionY, 
            int windBarHeight, 
            ReefExplorer.Angle? offshoreWindHeading) :
            base(canvas)
        {
            WindBarHeight = windBarHeight;
            WindBarPositionY = windBarPositionY;
            _Weather = weather;
            if (!offshoreWindHeading.HasValue)
                _OffshoreWindHeading = ReefExplorer.Angle.Empty;
            else
                _OffshoreWindHeading = offshoreWindHeading.Value;
        }

        /// <summary>
        /// Renders one arrow with heading 0, a fixed sample WindItem and pixelsBetween3H 100 at the
        /// centre of a 1024x1024 transparent bitmap, then saves it as a PNG file.
        /// </summary>
        public void DrawFlecheArrowInTempBitmap()
        {
            GenBitmap temp = GenBitmap.FromSize(new Size2D(1024, 1024), true);
            global::GenDrawing.GenGraphics g = global::GenDrawing.GenGraphics.FromBitmap(temp);

            g.ClearTransparent();

            bool bratavanMarquesDesign = _SurfoLayerGraphics.Options.Has(Obviria.BusinessObjects.SurfometerOptions.BRATAVAN_MARQUES_DESIGN);
            bool webSite = _SurfoLayerGraphics.Options.Site == Obviria.BusinessObjects.SurfometerOptions.SiteKinds.WebSite;

            DrawFlecheVent(g, new Point2DF(512, 512), 
                ReefExplorer.Angle.Angle0, new WindItem(0, 5, DateTime.UtcNow),
                100, -1000, 1000, 1, bratavanMarquesDesign, webSite, 1, "");
            temp.Save(@"c:\removeme\WindDirectionArrow.png", GenImageFormat.Png);
        }

        public override void Draw()
        {
            SurfProjection projection = Projection;
            Rectangle2D r = ClientRectangle;
            SuperTimeZone timeZone = Projection.TimeZoneInfo;

            // The backing starts one pixel above WindBarPositionY and is one pixel wider than the
            // client rectangle.
            Rectangle2DF fillRectangle = new Rectangle2DF(r.Left, r.Top + this.WindBarPositionY - 1, r.Width + 1, this.WindBarHeight);
            Graphics.FillRectangle(fillRectangle, GenColor.FromArgb(150, GenColor.White));

            if (_SurfoLayerGraphics.IsLegend)
                return;

            // WindBarHeight / 2 is integer division, e.g. 25 gives 12.
            float centreVerticalWind = r.Top + this.WindBarHeight / 2 + this.WindBarPositionY;

            WindFlow items = _Weather?.ExtractWind();
            if (items != null && items.Count > 0)
            {
                // At zoom 1 or less, MakeOnly3Hours thins the flow before drawing.
                if (ZoomX <= 1)
                    items?.MakeOnly3Hours();

                WindItem first = items.First();
                float pixelsPerHour;
                {
                    DateTime utcDate1 = first.ForecastTime;
                    // The pixel width of one hour, measured at the first item's time; it drives
                    // the arrow size.
                    DateTime utcDate2 = first.ForecastTime + new TimeSpan(1, 0, 0);
                    // This per-hour width is what DrawFlecheVent receives as pixelsBetween3H.
                    pixelsPerHour = projection.ToScreenX(SuperDate.FromUtcDate(timeZone, utcDate2)) -
                        projection.ToScreenX(SuperDate.FromUtcDate(timeZone, utcDate1));
                }

                foreach (WindItem item in items)
                {
                    SuperDate date = SuperDate.FromUtcDate(timeZone, item.ForecastTime);
                    float x = projection.ToScreenX(date);
                    Point2DF pos = new Point2DF(x, centreVerticalWind);

                    // The hour tested is taken from ForecastTime, the same value passed to
                    // FromUtcDate above.
                    float opacity = ComputeOpacityDependingOnHour(item.ForecastTime.Hour, this.ZoomX);
                    if (opacity > 0)
                    {
                        // The Marques design flag is read from the options here, not from
                        // BratavanMarquesDesign as other layers do.
                        bool bratavanMarquesDesign = _SurfoLayerGraphics.Options.Has(Obviria.BusinessObjects.SurfometerOptions.BRATAVAN_MARQUES_DESIGN);
                        // The site kind is read from Canvas.Options here.
                        bool webSite = Canvas.Options.Site == Obviria.BusinessObjects.SurfometerOptions.SiteKinds.WebSite;
                        DrawFlecheVent(Graphics, new Point2DF(pos.X, pos.Y), _OffshoreWindHeading, item,
                            pixelsPerHour, r.Left, r.Right, opacity, bratavanMarquesDesign, webSite);
                    }
                }
            }
        }

        /// <summary>
        /// Hours divisible by 3 give 1. Any other hour gives (zoomX - 1) / 2 clamped to 0..1, so
        /// zoom 1 gives 0 (hidden), 2 gives 0.5 and 3 or more gives 1.
        /// </summary>
        internal static float ComputeOpacityDependingOnHour(int itemHour, float zoomX)
        {
            float opacity;
            if (itemHour % 3 == 0)
                opacity = 1f;
            else
            {
                opacity = (zoomX - 1f) / 2;
                if (opacity < 0)
                    opacity = 0;

                if (opacity > 1)
                    opacity = 1;

            }
            return opacity;
        }

        /// <summary>
        /// Draws one arrow and its Beaufort label at positionPixel. The transform is pushed, the
        /// arrow is filled and outlined, and the transform is popped before the text is drawn, so
        /// the text is neither rotated nor scaled.
        /// </summary>
        public static void DrawFlecheVent(
            GenGraphics graphics,
            Point2DF positionPixel,
            ReefExplorer.Angle offshoreWindHeading, 
            WindItem item,
            float pixelsBetween3H,
            float leftOfCanvas, float rightOfCanvas,
            float opacity,
            bool bratavanMarquesDesign,
            bool webSite,
            float scaling = 1,
            string fontName = "")
        {
            WindSpeed ventForce = WindSpeed.FromMeterPerSecond(item.Force);

            float arrowScale = ComputeWindArrowScaling(ventForce);

            // zoomMini is pixelsBetween3H / 25 clamped to 0.85..2, then multiplied by scaling: 10
            // gives 0.85, 30 gives 1.2 and 100 gives 2.
            float zoomMini = pixelsBetween3H / 25;
            if (zoomMini > 2)
                zoomMini = 2;
            if (zoomMini < 0.85f)
                zoomMini = 0.85f;

            zoomMini *= scaling;

            VentCalculateur.WindColor color = VentCalculateur.WindColor.GreenAllGood;

            // The colour is derived from heading and force only when an offshore heading exists.
            if (!offshoreWindHeading.IsEmpty)
            {
                VentCalculateur windCalc = new VentCalculateur(offshoreWindHeading);

                windCalc.GetWindOffShore(item.WindHeading);
                color = windCalc.GetWindColor(item.WindHeading, ventForce);
            }

            ReefExplorer.Angle angle = item.WindHeading;

            // The eight-point closed shape is shifted by (-15.5, -14.5), so rotation pivots on its
            // middle: the tip ends at (0, -14.5) and the base at y 14.5.
            if (ArrowPath == null)
            {
                Point2DF[] cartWind = new Point2DF[]
                {
                    new Point2DF(15.5f, 0),
                    new Point2DF(30, 14),
                    new Point2DF(23, 14),
                    new Point2DF(23, 29),
                    new Point2DF(8, 29),
                    new Point2DF(8, 14),
                    new Point2DF(1, 14),
                    new Point2DF(15.5f, 0)
                };

                for (int n = 0; n < cartWind.Length; n++)
                    cartWind[n] = new Point2DF(cartWind[n].X - 15.5f, cartWind[n].Y - 15.5f + 1);

                ArrowPath = new GenGraphics.GenPath(cartWind, true);
            }

            float angleInDegree = (float)angle.Degree;
            Color colorWind = VentCalculateur.WindColorToWindColor(color);
            // Alpha is opacity times 255, e.g. 0.5 gives 127.
            colorWind = Color.FromArgb((byte)(opacity * 255), colorWind);

            // E.g. Beaufort 7 or more gives arrowScale about 1.27, which zoomMini 2 makes about
            // 2.54.
            float scale = arrowScale * zoomMini;

            // Arrows whose 30 × scale extent falls wholly beyond the left or right bound return
            // before any transform is pushed, so there is nothing to pop.
            if (positionPixel.X + scale * 30 < leftOfCanvas)
                return;

            if (positionPixel.X - scale * 30 > rightOfCanvas)
                return;

            graphics.PushTransformTranslateRotateScale(positionPixel, angleInDegree, new Point2DF(scale, scale));
            graphics.FillPolygon(ArrowPath, colorWind, GenGraphics.FillType.Windings);
            bool colorIsIntensive = colorWind.R > colorWind.B * 5 && colorWind.R > colorWind.G * 5;

            if (bratavanMarquesDesign)
            {
                Color textColor = Color.FromArgb((byte)(opacity * 255), GenColor.Black);

                float variation = 0.7f;

                if (webSite)
                    variation = 0.4f;

                // The outline is the fill colour passed through FadeLuminance with 0.7, or 0.4 on
                // the website.
                textColor = colorWind.FadeLuminance(variation);

                graphics.DrawLines(ArrowPath, textColor, 1.5f, false);
                graphics.PopTransform();

                string wVitesseS = ventForce.Beaufort.ToString();

                // In this design the label moves up one pixel and is black with alpha 255 ×
                // opacity; the font defaults to CharteGraphique.FontName when none is given.
                positionPixel = positionPixel.Offset(0, -1);

                if (fontName == "")
                    fontName = CharteGraphique.FontName;

                Color textBackgroundColor = Color.FromArgb((byte)(255f * opacity), 0, 0, 0);

                graphics.DrawText(wVitesseS, fontName, 8 * zoomMini, textBackgroundColor, positionPixel, false,
                    GenStringAlignment.Center, GenStringAlignment.Center);
            }
            else
            {
                Color textColor = Color.FromArgb((byte)(opacity * 255), GenColor.Black);

                graphics.DrawLines(ArrowPath, textColor, 1.8f, false);
                graphics.PopTransform();

                {
                    string wVitesseS = ventForce.Beaufort.ToString();

                    // The default design draws the label in Arial with alpha 150 scaled by
                    // opacity, e.g. opacity 0.5 gives 75.
                    byte textAlpha = 150;

                    graphics.DrawText(wVitesseS, "Arial", 8 * zoomMini, GenColor.FromArgb((byte)(textAlpha * opacity), 0, 0, 0), positionPixel, false,
                        GenStringAlignment.Center, GenStringAlignment.Center);
                }
            }
        }

        /// <summary>
        /// Beaufort / 7, capped at 1, is mapped to 0.5 + percent / 1.3: Beaufort 0 gives 0.5, 3
        /// gives about 0.83, and 7 or more gives about 1.27.
        /// </summary>
        public static float ComputeWindArrowScaling(WindSpeed ventForce)
        {
            const float BEAUFORT_DIVIDER = 7.0f;
            float percent = ventForce.Beaufort / BEAUFORT_DIVIDER;
            if (percent > 1)
                percent = 1;

            return 0.5f + percent / 1.3f;
        }
    }
}
