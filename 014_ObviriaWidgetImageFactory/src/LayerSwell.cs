/*
 * Renders a swell layer on a surf-forecast chart. DrawBackground fills the area under the filtered
 * mixed swell's Hs curve, using a two-colour gradient when MeldeTiaDesign is set and a bitmap
 * shader otherwise. Draw then paints lines, height labels and direction arrows over that fill.
 * Both passes first run a series through Tools.CreateSwellHeightPrediction, which trims it to the
 * visible x-range plus neighbouring samples, and hand the resulting DatedPoint lists to the Tools
 * fill and line helpers. In legend mode Draw paints only a flat bar, and the bitmap shader lives
 * in a static field shared by every instance.
 */
using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obviria.WidgetImageFactory
{
    internal class LayerSwell : SurfoLayer
    {
        /// <summary>
        /// Main series behind the background fill, main line, height labels and arrows. It may be
        /// null, and each of those steps then draws nothing.
        /// </summary>
        Swell _MixedSwellFiltered;
        /// <summary>
        /// Drawn only when the RAW_SWELLS option is set, as a second line in the same colour as the
        /// main line.
        /// </summary>
        Swell _MixedSwellRaw;

        /// <summary>
        /// Extra series drawn as half-transparent white lines when MULTI_MODELS is set. Buoy series
        /// among them are hidden unless RAW_SWELLS is also set. The foreach over it has no null
        /// guard, so it must be non-null whenever MULTI_MODELS is set.
        /// </summary>
        SwellList _SubSwells;
        public LayerSwell(SurfoLayerGraphics canvas, Swell mixedSwellFiltered, Swell mixedSwellRaw, SwellList subSwells) : base(canvas)
        {
            _MixedSwellFiltered = mixedSwellFiltered;
            _MixedSwellRaw = mixedSwellRaw;
            _SubSwells = subSwells;
        }

        /// <summary>
        /// Builds an arrowhead polygon: an arc of radius startRadius centred on 90°, sampled every
        /// whole degree, then a tip at (0, endRadius) on the same axis. With DrawFlecheVague's
        /// arguments (1, 1.3, 30) the arc runs from 75° to 105° in 31 points (75..104 plus 105).
        /// The tip is a 32nd point at (0, 1.3), just beyond the arc's apex at (0, 1).
        /// </summary>
        static GenGraphics.GenPath GenerateArrowPath(float startRadius, float endRadius, float widthInDegree)
        {
            var points = new List<Point2DF>();

            var startAngle = 90 - widthInDegree / 2f;
            var endAngle = 90 + widthInDegree / 2f;

            {
                for (float angle = startAngle; angle < endAngle; angle += (float)1)
                {
                    var finalAngle = angle * Math.PI / 180;
                    points.Add(new Point2DF((float)Math.Cos(finalAngle) * startRadius, (float)Math.Sin(finalAngle) * startRadius));
                }
                // The loop stops before endAngle, so the exact end point is added here. This keeps
                // the arc symmetric even when the width is not a whole number of degrees.
                var finalAngle2 = endAngle * Math.PI / 180;
                points.Add(new Point2DF((float)Math.Cos(finalAngle2) * startRadius, (float)Math.Sin(finalAngle2) * startRadius));
                points.Add(new Point2DF(0, endRadius));
            }
            return new GenGraphics.GenPath(points.ToArray(), true);
        }

        /// <summary>
        /// Nothing is drawn when the filtered swell is null or none of its samples fall strictly
        /// inside the visible x-range. In MeldeTiaDesign the gradient runs from the top colour at
        /// the vertical middle of the client rectangle to the bottom colour at its bottom.
        /// </summary>
        public override void DrawBackground()
        {
            if (_MixedSwellFiltered != null)
            {
                var points2 = Tools.CreateSwellHeightPrediction(_MixedSwellFiltered, Projection);
                if (points2 == null)
                {
                    return;
                }
                // Item2 holds Tp and is dropped here, because only the dated heights are needed to
                // build the fill polygon.
                var points = points2.Select(item => item.Item1).ToList();
                if (_SurfoLayerGraphics.MeldeTiaDesign)
                {
                    var bottomY = Projection.ClientRectangle.Bottom;
                    var topY = Projection.ClientRectangle.Top;
                    Tools.FillSwellGradientBar(Graphics, points, Projection, (topY + bottomY) / 2, bottomY, TopColorMeldeTiaDesign, BottomColorMeldeTiaDesign);
                }
                else
                {
                    var bmp = ResourceBitmaps.Get("ocean.png");
                    if (bmp == null)
                    {
                        throw new Exception("Bitmap Ocean.jpg could not be loaded, man!");
                    }
                    // This overload reuses the static shader cache. Only the bitmap passed on the
                    // first call, across all instances, ever shapes the fill.
                    Tools.FillSwellGradientBar(Graphics, points, Projection, bmp);
                }
            }
        }

        /// <summary>
        /// The legend draws only the flat bar. Otherwise sub-swells are drawn first so the main
        /// line, raw line, labels and arrows are painted on top of them.
        /// </summary>
        public override void Draw()
        {
            if (_SurfoLayerGraphics.IsLegend)
            {
                DrawSwellForLegend(_MixedSwellFiltered);
            }
            else
            {
                var rawSwell = _SurfoLayerGraphics.Options.Has(SurfometerOptions.RAW_SWELLS);
                var isMultiModelOrToday = _SurfoLayerGraphics.Options.Has(SurfometerOptions.MULTI_MODELS);
                if (isMultiModelOrToday)
                {
                    foreach (Swell swell in _SubSwells)
                    {
                        if (rawSwell || swell.Type != Swell.SwellType.Buoy)
                        {
                            // Alpha 128 of 255 makes the sub-swell lines half transparent, so the
                            // main line stands out over them.
                            var lineColor = GenColor.FromArgb((byte)128, GenColor.White);
                            DrawSwellGraphLine(swell, lineColor);
                        }
                    }
                }
                {
                    // The main line is blue normally and white in MeldeTiaDesign. The raw line
                    // reuses the same colour.
                    var lineColor = GenColor.Blue;
                    if (_SurfoLayerGraphics.MeldeTiaDesign)
                    {
                        lineColor = GenColor.White;
                    }
                    DrawSwellGraphLine(_MixedSwellFiltered, lineColor);

                    if (rawSwell)
                    {
                        DrawSwellGraphLine(_MixedSwellRaw, lineColor);
                    }

                    DrawSeveralSwellHeightLabels(_MixedSwellFiltered);
                    DrawSwellPeriodAndDirection(_MixedSwellFiltered);
                }
            }
        }
        /// <summary>
        /// Buoy series are drawn dashed and all others solid, at width 3. Nothing is drawn for a
        /// null swell or one with no visible samples.
        /// </summary>
        private void DrawSwellGraphLine(Swell swell, GenColor lineColor)
        {
            if (swell != null)
            {
                var dashes = swell.Type == Swell.SwellType.Buoy;
                var points2 = Tools.CreateSwellHeightPrediction(swell, Projection);
                if (points2 != null)
                {
                    var points = points2.Select(item => item.Item1).ToList();
                    Tools.DrawLines(Graphics, points, Projection, 3f, lineColor, dashes);
                }
            }
        }

        /// <summary>
        /// Draws a height badge (outlined disc, integer part, dot, first decimal) on selected
        /// samples, only when ZoomX is above 1. The ratio (ZoomX − 1) / 2 scales the alpha of the
        /// disc fill and text against 255, and of the outline against 50, so the badges fade in as
        /// the chart is zoomed.
        /// </summary>
        public void DrawSeveralSwellHeightLabels(Swell swell)
        {
            if (ZoomX > 1 && swell != null)
            {
                var zoomXratio = (ZoomX - 1) / 2;
                byte alpha = (byte)(zoomXratio * 0xFF);
                foreach (SwellItem swellItem in swell)
                {
                    // Only samples on even hours get a badge, which halves the label count for an
                    // hourly series.
                    if (swellItem.Date.Hour % 2 == 0)
                    {
                        var pos = Projection.ToScreen(swellItem.Date, swellItem.Hs);
                        // Badges whose centre lies horizontally outside the client rectangle are
                        // skipped. The vertical position is not checked.
                        if (pos.X >= ClientRectangle.Left)
                        {
                            if (pos.X <= ClientRectangle.Right)
                            {
                                // Hs is split into truncated whole and first-decimal digits: 2.37
                                // gives "2" and "3".
                                int hsPartieEntiere = (int)swellItem.Hs;
                                int hsPartieFractionnaire = (int)((swellItem.Hs - hsPartieEntiere) * 10);
                                float r1 = 7;
                                float littleFont = 6;
                                float bigFont = 6;
                                var blackColor = GenColor.FromArgb((byte)(zoomXratio * 50), GenColor.Black);
                                _SurfoLayerGraphics.GenGraphics.DrawCircle(pos, r1, blackColor, 1);
                                var whiteColor = GenColor.FromArgb(alpha, GenColor.White);
                                _SurfoLayerGraphics.GenGraphics.FillCircle(pos, r1, whiteColor);
                                // The integer part is right-aligned at the shifted point and the
                                // decimal is left-aligned one pixel to its right. The dot is
                                // centred on the same shifted point, so the three pieces meet
                                // around it.
                                pos = pos.Offset(-1, -1);
                                var blackAlpha = GenColor.FromArgb(alpha, GenColor.Black);
                                var pos2 = new Point2DF(pos.X + 1, pos.Y + 0);
                                _SurfoLayerGraphics.GenGraphics.DrawText(hsPartieEntiere.ToString(), CharteGraphique.FontName, littleFont, blackAlpha, pos, false, GenDrawing.GenStringAlignment.Far, GenDrawing.GenStringAlignment.Center);
                                _SurfoLayerGraphics.GenGraphics.DrawText(hsPartieFractionnaire.ToString(), CharteGraphique.FontName, bigFont, blackAlpha, pos2, false, GenDrawing.GenStringAlignment.Near, GenDrawing.GenStringAlignment.Center);
                                _SurfoLayerGraphics.GenGraphics.DrawText(".", CharteGraphique.FontName, littleFont, blackAlpha, pos, false, GenDrawing.GenStringAlignment.Center, GenDrawing.GenStringAlignment.Center);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With NEW_WAVE_ARROWS, arrows are drawn along the curve at a sample step wide enough to
        /// avoid overlap. Otherwise a single arrow is drawn. Outside MeldeTiaDesign it goes on the
        /// first sample clear of the left margin; in MeldeTiaDesign it goes on an interpolated
        /// sample near the left edge. Any exception, including a series with fewer than two samples
        /// in the stepped mode, is swallowed, and arrows already drawn stay.
        /// </summary>
        public void DrawSwellPeriodAndDirection(Swell topSwellSmooth)
        {
            try
            {
                if (topSwellSmooth == null)
                {
                    return;
                }
                var newWaveArrows = _SurfoLayerGraphics.Options.Has(SurfometerOptions.NEW_WAVE_ARROWS);
                if (newWaveArrows)
                {
                    var item = topSwellSmooth[0];
                    var superDate = SuperDate.FromUtcDate(Projection.TimeZoneInfo, item.Date);
                    var x0 = Projection.ToScreenX(superDate);
                    item = topSwellSmooth[1];
                    var x1 = Projection.ToScreenX(SuperDate.FromUtcDate(Projection.TimeZoneInfo, item.Date));
                    var distanceInPixels = x1 - x0;
                    float arrowSize = 18;
                    int index = 1;
                    // The step doubles until step × pixel spacing reaches the 18 px arrow size,
                    // with a cap of 32. For example, samples 5 px apart give 1 → 2 → 4, since 4 ×
                    // 5 = 20 ≥ 18. Only the spacing of the first two samples is measured.
                    while (distanceInPixels * index < arrowSize)
                    {
                        if (index > 16)
                        {
                            break;
                        }
                        index = index * 2;
                    }
                    for (int i = 0; i < topSwellSmooth.Count; i += index)
                    {
                        item = topSwellSmooth[i];
                        var swellItemDate = SuperDate.FromUtcDate(Projection.TimeZoneInfo, item.Date);
                        // ToScreen already returns absolute coordinates, so the point is used as is.
                        var point = Projection.ToScreen(swellItemDate, item.Hs);
                        DrawFlecheVague(Graphics, point, item.Dir, item.Tp, 0.7f, true, _SurfoLayerGraphics.MeldeTiaDesign);
                    }
                }
                else
                {
                    // On the local site, two small black dots are drawn 12 and 24 hours from now,
                    // ten pixels above the zero-height line.
                    if (WebSiteFeatures.Instance.IsLocalSite)
                    {
                        UnfinishedCode.Danger("Je suis pas sur qu'il y ait un danger");
                        var dateTime = SuperDate.FromNow(Projection.TimeZoneInfo).AddHours(12);
                        var point = Projection.ToScreen(dateTime, 0f);
                        Graphics.FillEllipse(new Rectangle2DF((int)point.X - 3, (int)point.Y - 10, 6, 6), GenColor.Black);
                        dateTime = dateTime.AddHours(12);
                        point = Projection.ToScreen(dateTime, 0f);
                        Graphics.FillEllipse(new Rectangle2DF((int)point.X - 3, (int)point.Y - 10, 6, 6), GenColor.Black);
                    }
                    if (!_SurfoLayerGraphics.MeldeTiaDesign)
                    {
                        // For directions where sin(Dir) is negative (between 180° and 360°), x is
                        // moved left by −sin(Dir) × 14 before the margin test. The first sample
                        // that still clears the margin gets the only arrow. For example, Dir 270
                        // at Left + 15 tests as Left + 1 and is skipped.
                        foreach (SwellItem item in topSwellSmooth)
                        {
                            var itemDate = SuperDate.FromUtcDate(Projection.TimeZoneInfo, item.Date);
                            var pos = Projection.ToScreen(itemDate, item.Hs);
                            pos = new Point2DF(pos.X, pos.Y);
                            var x = pos.X;
                            var dirRadians1 = item.Dir * Math.PI / 180.0;
                            var dirRadians2 = Math.PI / 2 - dirRadians1;
                            if (Math.Cos(dirRadians2) < 0)
                            {
                                x = (float)(x - (-Math.Cos(dirRadians2) * 14));
                            }
                            int marginLeft = 6;
                            if (_SurfoLayerGraphics.MeldeTiaDesign)
                            {
                                marginLeft = 12;
                            }
                            if (x > marginLeft + Projection.ClientRectangle.Left)
                            {
                                DrawFlecheVague(Graphics, pos, item.Dir, item.Tp, 0.9f, newWaveArrows, _SurfoLayerGraphics.MeldeTiaDesign);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // daysOffset is multiplied by PixelSpan, so it acts as a pixel distance
                        // from FirstDate. With LeftDeadBandWidth 20, the arrow goes at the date 35
                        // pixels in.
                        float daysOffset;
                        if (_SurfoLayerGraphics.MeldeTiaDesign)
                        {
                            daysOffset = 15 + LeftDeadBandWidth;
                        }
                        else
                        {
                            daysOffset = 6;
                        }
                        var date = Projection.FirstDate + TimeSpan.FromSeconds(((Projection.PixelSpan.TotalSeconds) * daysOffset));
                        {
                            var NewSwell = topSwellSmooth.GetInterpolated(date.UtcDate);
                            if (NewSwell != null)
                            {
                                var newSwellItemDate = SuperDate.FromUtcDate(Projection.TimeZoneInfo, NewSwell.Date);
                                // The arrow is positioned using half the interpolated Hs as its
                                // height rather than the curve value itself.
                                var pos = Projection.ToScreen(newSwellItemDate, NewSwell.Hs / 2);
                                DrawFlecheVague(Graphics, pos, NewSwell.Dir, NewSwell.Tp, 0.9f, newWaveArrows, _SurfoLayerGraphics.MeldeTiaDesign);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// In MeldeTiaDesign this draws a faded blue disc of radius 13 × ratio. On top goes a
        /// GenerateArrowPath arrowhead rotated by angleDeg + 180 and scaled by 1.1 × radius, with
        /// white period text. Otherwise the arrow bitmap is drawn rotated by angleDeg about
        /// position. The period text is centred on position and skipped when period is −1.
        /// </summary>
        public void DrawFlecheVague(GenGraphics genGraphics, Point2DF position, float angleDeg, float period, float ratio, bool nouvellesFlechesDeVague, bool meldeTiaDesign)
        {
            float fontSize;
            GenColor textColor = GenColor.Black;
            // The limit sits 4 px above the zero-height line. A disc reaching below it is lifted,
            // and position moves with it so the text stays centred in the disc.
            var botttomLimit = Projection.ToScreenY(0) - 4;
            if (meldeTiaDesign)
            {
                var containerBluePathDefinition = GenerateArrowPath(1f, 1.3f, 30f);
                var blueColor = FadeColorDueToSmallWidth(GenColor.FromArgb(0, 116, 191), true);
                var whiteRect2 = new Rectangle2DF(position.X, position.Y, 0, 0);
                float radius = 13 * ratio;
                whiteRect2.Inflate(radius, radius);
                var bottomY = whiteRect2.Bottom;
                if (bottomY > botttomLimit)
                {
                    whiteRect2.Y -= bottomY - botttomLimit;
                    position.Y -= bottomY - botttomLimit;
                }
                genGraphics.FillEllipse(whiteRect2, blueColor);
                genGraphics.PushTransformTranslateRotateScale(position, angleDeg + 180, new Point2DF(radius * 1.1f, radius * 1.1f));
                genGraphics.FillPolygon(containerBluePathDefinition, blueColor, GenGraphics.FillType.Default);
                genGraphics.PopTransform();

                // The cast truncates the font size: ratio 0.9 gives 8 and ratio 0.7 gives 6.
                fontSize = (int)(9 * ratio);
                textColor = FadeColorDueToSmallWidth(GenColor.White, true);
            }
            else
            {
                float finalRatio;
                GenBitmap bmp;
                // The new arrow bitmap ignores ratio and always uses scale 0.9 and font 6.
                if (nouvellesFlechesDeVague)
                {
                    finalRatio = 0.9f;
                    bmp = ResourceBitmaps.Get("flèche_vague_2.png");
                    fontSize = 6;
                }
                else
                {
                    finalRatio = ratio;
                    bmp = ResourceBitmaps.Get("flèche_vague.png");
                    fontSize = (int)(9 * ratio);
                }

                // Save and Restore bracket the translate, rotate and scale so later drawing is
                // unaffected. A failed DrawImage, for example on a missing bitmap, is swallowed
                // before Restore runs, which keeps the canvas state balanced.
                genGraphics.Canvas.Save();
                genGraphics.Canvas.Translate(position.X, position.Y);
                genGraphics.Canvas.RotateDegrees(angleDeg);
                genGraphics.Canvas.Scale(finalRatio, finalRatio);
                try
                {
                    // Offsetting by half the bitmap size centres the image on position once the
                    // transform is applied.
                    genGraphics.DrawImage(bmp, new Point2DF(-bmp.Size.Width / 2f, -bmp.Size.Height / 2f));
                }
                catch
                {
                }
                genGraphics.Canvas.Restore();
            }

            if (period != -1)
            {
                // The period is rounded to a whole number: 11.6 gives "12", which the old style
                // shows as "12s".
                var periodString = ((int)Math.Round(period)).ToString();
                if (!nouvellesFlechesDeVague)
                {
                    periodString += "s";
                }
                genGraphics.DrawText(periodString, "Arial", fontSize, textColor, position, false, GenDrawing.GenStringAlignment.Center, GenDrawing.GenStringAlignment.Center);
            }
        }

        /// <summary>
        /// Created from the first bitmap given to the bitmap overload of FillSwellGradientBar and
        /// shared by all instances. Later bitmaps are ignored.
        /// </summary>
        static GenGraphics.GenSkShader _OceanBackgroundSkShaderCache;
        static readonly GenColor TopColorMeldeTiaDesign = GenColor.FromArgb(134, 205, 251);
        static readonly GenColor BottomColorMeldeTiaDesign = GenColor.FromArgb(8, 121, 194);

        /// <summary>
        /// The legend shows a flat bar at the swell's maximum height, raised to at least 1,
        /// spanning the projection's first to last date. The bar is filled and then outlined in
        /// blue.
        /// </summary>
        public void DrawSwellForLegend(Swell topSwell)
        {
            if (topSwell != null)
            {
                var bottomY = Projection.ClientRectangle.Bottom;
                var swellHeightMax = topSwell.GetSwellHeightMaximum();
                if (swellHeightMax < 1)
                {
                    swellHeightMax = 1;
                }
                var points = new List<DatedPoint>();
                points.Add(new DatedPoint(Projection.FirstDate.UtcDate, swellHeightMax));
                points.Add(new DatedPoint(Projection.LastDate.UtcDate, swellHeightMax));
                if (_SurfoLayerGraphics.MeldeTiaDesign)
                {
                    var topY = Projection.ClientRectangle.Top;
                    Tools.FillSwellGradientBar(Graphics, points, Projection, (topY + bottomY) / 2, bottomY, TopColorMeldeTiaDesign, BottomColorMeldeTiaDesign);
                    Tools.DrawLines(Graphics, points, Projection, 3f, GenColor.Blue, false);
                }
                else
                {
                    // Because of the shared shader cache, this bitmap is used only if no bitmap
                    // fill has run earlier.
                    var bmp = ResourceBitmaps.Get("Ocean.jpg");
                    Tools.FillSwellGradientBar(Graphics, points, Projection, bmp);
                    // A second fill is layered over the bitmap. It is a gradient from y 0 to the
                    // client bottom, going from opaque light blue to a mostly transparent blue.
                    Tools.FillSwellGradientBar(Graphics, points, Projection, 0, bottomY, GenColor.FromArgb(255, GenColor.LightBlue), GenColor.FromArgb(28, 100, 100, 255));
                    Tools.DrawLines(Graphics, points, Projection, 3f, GenColor.Blue, false);
                }
            }
        }

        /// <summary>
        /// Stateless helpers for the swell layer. The bitmap fill depends on the outer class's
        /// static shader cache.
        /// </summary>
        public class Tools
        {
            /// <summary>
            /// Returns the visible slice of the series as (dated Hs, Tp) pairs, or null when no
            /// sample lies strictly inside the client x-range or any step throws. Scanning stops
            /// once two consecutive samples lie beyond the right edge. The slice gets one sample
            /// before the first visible one, and one after the last visible one when at least two
            /// follow it. Example: 10 samples with 3..5 visible return samples 2..6.
            /// </summary>
            internal static List<(DatedPoint, float)> CreateSwellHeightPrediction(Swell swell, SurfProjection projection)
            {
                List<(DatedPoint, float)> points = new List<(DatedPoint, float)>();
                try
                {
                    var index = 0;
                    var firstIndex = -1;
                    var lastIndex = -1;
                    var xMin = projection.ClientRectangle.Left;
                    var xMax = projection.ClientRectangle.Right;
                    var maxCountOut = 0;
                    foreach (var item in swell)
                    {
                        var date = SuperDate.FromUtcDate(projection.TimeZoneInfo, item.Date);
                        var x = (float)projection.ToScreenX(date);

                        if (x > xMax)
                        {
                            maxCountOut++;
                        }
                        else
                        {
                            maxCountOut = 0;
                        }
                        if (maxCountOut > 1)
                        {
                            break;
                        }

                        if (x > xMin && x < xMax)
                        {
                            if (firstIndex == -1)
                            {
                                firstIndex = index;
                                if (index > 0)
                                {
                                    firstIndex = index - 1;
                                }
                            }
                            lastIndex = index;
                        }
                        index++;
                    }

                    if (firstIndex == -1)
                    {
                        points = null;
                    }
                    else
                    {
                        if (lastIndex == -1)
                        {
                            lastIndex = swell.Count - 1;
                        }
                        if (lastIndex < swell.Count - 2)
                        {
                            lastIndex++;
                        }
                        for (index = firstIndex; index <= lastIndex; index++)
                        {
                            var item = swell[index];
                            var hs = item.Hs;
                            var tuple = (new DatedPoint(item.Date, hs), item.Tp);
                            points.Add(tuple);
                        }
                    }
                }
                catch
                {
                    points = null;
                }
                return points;
            }

            internal static void FillSwellGradientBar(GenGraphics genGraphics, List<DatedPoint> points, SurfProjection projection, GenBitmap bmp)
            {
                if (points != null)
                {
                    if (points.Count > 1)
                    {
                        var pts1 = projection.ToScreen(points);
                        // Two points at the client bottom, under the last and first samples, close
                        // the polygon beneath the curve. At least two curve points are required.
                        var pts2 = new Point2DF[pts1.Length + 2];
                        pts1.CopyTo(pts2, 0);
                        pts2[pts1.Length] = new Point2DF(pts1[pts1.Length - 1].X, projection.ClientRectangle.Bottom);
                        pts2[pts1.Length + 1] = new Point2DF(pts1[0].X, projection.ClientRectangle.Bottom);
                        if (_OceanBackgroundSkShaderCache == null)
                        {
                            _OceanBackgroundSkShaderCache = genGraphics.CreateSKShaderBitmap(bmp);
                        }
                        genGraphics.FillPolygon(pts2, _OceanBackgroundSkShaderCache);
                    }
                }
            }

            internal static void FillSwellGradientBar(GenGraphics genGraphics, List<DatedPoint> points, SurfProjection projection, int yTop, int yBottom, GenColor color, GenColor color2)
            {
                if (points != null)
                {
                    if (points.Count > 1)
                    {
                        var pts1 = projection.ToScreen(points);
                        var pts2 = new Point2DF[pts1.Length + 2];
                        pts1.CopyTo(pts2, 0);
                        pts2[pts1.Length] = new Point2DF(pts1[pts1.Length - 1].X, projection.ClientRectangle.Bottom);
                        pts2[pts1.Length + 1] = new Point2DF(pts1[0].X, projection.ClientRectangle.Bottom);
                        // Both gradient endpoints have x 0, so the colour changes only vertically,
                        // from color at yTop to color2 at yBottom.
                        genGraphics.FillPolygonWithLinearGradient(pts2, new Point2DF(0, yTop), color, new Point2DF(0, yBottom), color2);
                    }
                }
            }

            /// <summary>
            /// Draws nothing for a null list or a single point.
            /// </summary>
            public static void DrawLines(GenGraphics genGraphics, List<DatedPoint> points, SurfProjection projection, float width, GenColor color, bool dashed)
            {
                if (points != null)
                {
                    if (points.Count > 1)
                    {
                        var pts2 = projection.ToScreen(points);
                        genGraphics.DrawLines(pts2, color, width, dashed);
                    }
                }
            }
        }
    }
}
