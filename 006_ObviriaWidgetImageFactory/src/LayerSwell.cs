/*
 * Draws the swell layer of a forecast chart: a filled area under the wave-height curve, the height
 * line, height labels and direction arrows with the period. Tools turns a swell series into the
 * run of samples that fall inside the chart's client rectangle, and every drawing path starts from
 * that list or from screen points projected from it. DrawBackground fills the area, with a
 * per-vertex colour strip whose luminance follows the wave period in the designer style, or with a
 * bitmap shader otherwise. Draw then adds the lines, labels and arrows, or only a flat legend band
 * when the layer is a legend. The shader cache and the stopwatch are static and are shared by
 * every instance.
 */
using GenDrawing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.WidgetImageFactory;

/// <summary>
///     Draw the graph of swell
/// </summary>
public class LayerSwell : SurfoLayer
{
    /// <summary>
    /// Static helpers that project swell samples through a SurfProjection and fill or stroke the
    /// result on a GenGraphics.
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// Scans the samples in order and keeps the index range whose screen X lies strictly
        /// between the left and right edges, widened by one sample on each side so the curve runs
        /// out through both edges. Each kept sample becomes a DatedPoint holding its UTC date and
        /// Hs, paired with its Tp. Example with left 0 and right 200: samples at x -20, 10, 50,
        /// 300, 310 give first index 0 (backed up from 1) and last index 2, and the scan stops at
        /// the fifth sample. Index 3 is then added, so samples 0 to 3 are returned. Returns null
        /// when no sample is visible or when anything throws.
        /// </summary>
        internal static List<(DatedPoint, float)> CreateSwellHeightPrediction(Swell swell, SurfProjection projection)
        {
            var result = new List<(DatedPoint, float)>();
            try
            {
                var index = 0;
                var firstIndex = -1;
                var lastIndex = -1;
                var rectangle = projection.ClientRectangle;
                var leftX = (float)rectangle.Left;
                var rightX = (float)rectangle.Right;
                // Counts how many samples in a row lay past the right edge. Any sample at or left
                // of the edge resets it to zero.
                var consecutivePastRight = 0;
                foreach (var item in swell)
                {
                    var date = SuperDate.FromUtcDate(projection.TimeZoneInfo, item.Date);
                    var x = projection.ToScreenX(date);
                    if (x > rightX)
                        consecutivePastRight++;
                    else
                        consecutivePastRight *= 0;
                    // The scan ends only after two samples in a row past the right edge. A single
                    // sample past the edge followed by a visible one does not end it.
                    if (consecutivePastRight > 1)
                        break;
                    if (x > leftX && x < rightX)
                    {
                        // The first visible sample is recorded once, and the one before it is
                        // taken instead so the line enters from the left edge.
                        if (firstIndex == -1)
                        {
                            firstIndex = index;
                            if (index > 0)
                                firstIndex = index - 1;
                        }
                        lastIndex = index;
                    }

                    ++index;
                }

                // A null result tells every caller that there is nothing to draw.
                if (firstIndex == -1)
                {
                    result = null;
                }
                else
                {
                    if (lastIndex == -1)
                        lastIndex = swell.Count - 1;
                    // Adds one sample past the last visible one so the line leaves through the
                    // right edge. With 10 samples and the last visible at index 8, index 9 is
                    // added. At index 9 nothing is added.
                    if (lastIndex < swell.Count - 1)
                        ++lastIndex;
                    // Copies the inclusive range firstIndex..lastIndex. The DatedPoint keeps the
                    // sample's UTC date, not the local SuperDate built from it.
                    index = firstIndex;
                    while (index <= lastIndex)
                    {
                        var sample = swell[index];
                        var date2 = SuperDate.FromUtcDate(projection.TimeZoneInfo, sample.Date);
                        var hs = sample.Hs;
                        var screenX = projection.ToScreenX(date2);
                        var pointAndPeriod = (new DatedPoint(sample.Date, hs), sample.Tp);
                        result.Add(pointAndPeriod);
                        ++index;
                    }
                }
            }
            catch
            {
                // Any failure, such as a projection error, is turned into null so drawing skips
                // this swell instead of failing.
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Closes the projected curve down to the bottom of the client rectangle and fills the
        /// polygon with a bitmap shader. The shader is built from bmp only on the first call in the
        /// process and is then reused, so a different bmp passed later has no effect. Fewer than
        /// two points draw nothing.
        /// </summary>
        internal static void FillSwellGradientBar(GenGraphics genGraphics, List<DatedPoint> points, SurfProjection projection,
            GenBitmap bmp)
        {
            if (points == null || points.Count <= 1)
                return;
            var curve = projection.ToScreen(points);
            // The polygon is the curve followed by two corners: the last curve X at the bottom,
            // then the first curve X at the bottom, which closes the shape back to the curve's
            // start.
            var polygon = new Point2DF[curve.Length + 2];
            curve.CopyTo(polygon, 0);
            polygon[curve.Length] = new Point2DF(curve[curve.Length - 1].X,
                (float)projection.ClientRectangle.Bottom);
            polygon[curve.Length + 1] = new Point2DF(curve[0].X, (float)projection.ClientRectangle.Bottom);
            if (_OceanBackgroundSkShaderCache == null)
            {
                _OceanBackgroundSkShaderCache = genGraphics.CreateSKShaderBitmap(bmp);
            }
            genGraphics.FillPolygon(polygon, _OceanBackgroundSkShaderCache);
        }

        /// <summary>
        /// Same closed polygon as the bitmap overload, filled with a linear gradient from color at
        /// yTop to color2 at yBottom. Both gradient ends sit at x 0, so the colour changes only
        /// vertically.
        /// </summary>
        internal static void FillSwellGradientBar(GenGraphics genGraphics, List<DatedPoint> points, SurfProjection projection,
            int yTop, int yBottom, GenColor color, GenColor color2)
        {
            if (points == null || points.Count <= 1)
                return;
            var curve = projection.ToScreen(points);
            var polygon = new Point2DF[curve.Length + 2];
            curve.CopyTo(polygon, 0);
            polygon[curve.Length] = new Point2DF(curve[curve.Length - 1].X,
                (float)projection.ClientRectangle.Bottom);
            polygon[curve.Length + 1] = new Point2DF(curve[0].X, (float)projection.ClientRectangle.Bottom);
            genGraphics.FillPolygonWithLinearGradient(polygon, new Point2DF(0f, yTop), color,
                new Point2DF(0f, yBottom), color2);
        }

        /// <summary>
        /// Maps how far the period lies from meanPeriod to a luminance coefficient, with a dead
        /// zone of 0.4 s around the mean. Shorter periods give a positive value: period 6 with mean
        /// 10 gives (-4 + 0.4) / -10 = 0.36. Longer periods give a negative value clamped at -0.7:
        /// period 14 gives (4 - 0.4) / -8 = -0.45, and period 20 gives -1.2, which is clamped to
        /// -0.7. A period within 0.4 of the mean gives 0.
        /// </summary>
        private static float PeriodToFadeCoef(float period, float meanPeriod = 10f)
        {
            var tolerance = 0.4f;
            var coef = period - meanPeriod;
            if (coef < 0f)
            {
                coef += tolerance;
                if (coef > 0f)
                    coef = 0f;
                coef /= -10f;
            }
            else
            {
                coef -= tolerance;
                if (coef < 0f)
                    coef = 0f;
                coef /= -8f;
                if (coef < -0.7f)
                    coef = -0.7f;
            }

            return coef;
        }

        /// <summary>
        /// Builds a strip with two vertices per sample: one at the sample's height and one at
        /// height 0, so consecutive pairs form the band under the curve. The top and bottom colours
        /// of each pair are shifted by that sample's period coefficient, so the band's shade
        /// changes along time with the period. An empty list draws nothing.
        /// </summary>
        internal static void FillSwellGradientBarWithPeriod(GenGraphics genGraphics, List<(DatedPoint, float)> points,
            SurfProjection projection, int yTop, int yBottom, GenColor colorTop, GenColor colorBottom, float meanPeriod = -1f)
        {
            var count = points.Count;
            if (count == 0)
                return;
            var vertices = new Point2DF[count * 2];
            var vertexColors = new GenColor[count * 2];
            _ = new Point2DF[4];
            for (var i = 0; i < count; i++)
            {
                var tuple = points[i];
                var (datedPoint, period) = tuple;
                vertices[i * 2] = projection.ToScreen(datedPoint.Date, datedPoint.Y);
                vertices[i * 2 + 1] = projection.ToScreen(datedPoint.Date, 0f);
                var periodForFade = period;
                // A meanPeriod of -1 turns off the period shading: the period is replaced by -1
                // too, the difference is 0 and the coefficient is 0 for every sample.
                if (meanPeriod == -1f)
                    periodForFade = meanPeriod;
                var fadeCoef = PeriodToFadeCoef(periodForFade, meanPeriod);
                var gradientRatio = datedPoint.Y / (float)yBottom;
                var color = GenColor.Interpolate(colorTop, colorBottom, gradientRatio);
                vertexColors[i * 2] = colorTop.FadeOrAmplifyLuminance(fadeCoef);
                vertexColors[i * 2 + 1] = colorBottom.FadeOrAmplifyLuminance(fadeCoef);
            }

            genGraphics.DrawStrip(vertices, vertexColors);
        }

        /// <summary>
        /// Strokes the projected points as one polyline. Null or fewer than two points draw
        /// nothing.
        /// </summary>
        public static void DrawLines(GenGraphics genGraphics, List<DatedPoint> points, SurfProjection projection, float width,
            GenColor color, bool dashed)
        {
            if (points != null && points.Count > 1)
            {
                var points2 = projection.ToScreen(points);
                genGraphics.DrawLines(points2, color, width, dashed);
            }
        }
    }

    /// <summary>
    /// Shared by all instances and created once from the first bitmap given to the bitmap fill. It
    /// is never rebuilt.
    /// </summary>
    private static GenGraphics.GenSkShader _OceanBackgroundSkShaderCache = null;

    /// <summary>
    /// The filtered series drives the fill, the main line, the labels and the arrows. The raw
    /// series is only drawn as a second line when RAW_SWELLS is set.
    /// </summary>
    private readonly Swell _MixedSwellFiltered;
    private readonly Swell _MixedSwellRaw;

    private readonly SwellList _SubSwells;
    /// <summary>
    /// Chooses a mean period of 6 instead of 10 for the period shading when the spot lies inside
    /// the IsMed box.
    /// </summary>
    private bool _IsMed;

    /// <summary>
    /// Top and bottom colours of the designer-style fill.
    /// </summary>
    private static readonly GenColor TopColorMeldeTiaDesign = GenColor.FromArgb(134, 205, 251);

    private static readonly GenColor BottomColorMeldeTiaDesign = GenColor.FromArgb(8, 121, 194);
    /// <summary>
    /// Started by the first DrawBackground call of any instance and never reset.
    /// </summary>
    public static Stopwatch _SW = null;
    /// <summary>
    /// When false, DrawBackground passes a mean period of -1, which turns off the period shading.
    /// </summary>
    private readonly bool _DarkLongPeriod;

    /// <summary>
    /// Without a canvas, _DarkLongPeriod stays true. With one, it follows the
    /// MELDETIA_DESIGN_COOL_PERIOD option alone.
    /// </summary>
    public LayerSwell(SurfoLayerGraphics canvas, Swell mixedSwellFiltered, Swell mixedSwellRaw,
        SwellList subSwells, LatLon spotPosition)
        : base(canvas)
    {
        _MixedSwellFiltered = mixedSwellFiltered;
        _MixedSwellRaw = mixedSwellRaw;
        _SubSwells = subSwells;
        _DarkLongPeriod = true; // Sinon les trains de bouts de jours, c ininterprétable
        if (canvas != null) _DarkLongPeriod = canvas.Options.Has(SurfometerOptions.MELDETIA_DESIGN_COOL_PERIOD);
        _IsMed = IsMed(spotPosition);
    }

    /// <summary>
    /// Tests a latitude/longitude box: longitude between -5.4 and 37 and latitude between 30 and
    /// 46, minus any point west of longitude 0 above latitude 42. For example, latitude 43 and
    /// longitude 5 gives true, latitude 43 and longitude -2 gives false, and latitude 40 and
    /// longitude -3 gives true. A null position gives false.
    /// </summary>
    private static bool IsMed(LatLon pos)
    {
        if (pos == null)
            return false;
        if (pos.Longitude < 0 && pos.Latitude > 42)
            return false; // Nope, médi, mediterranéan
        if (pos.Longitude > -5.4 && pos.Latitude > 30 && pos.Longitude < 37 && pos.Latitude < 46)
            return true;
        return false;
    }

    /// <summary>
    /// Renders one designer-style arrow at ratio 10 in the centre of a transparent 1024×1024
    /// bitmap, with period -1 so no text is drawn, and saves it as PNG to a fixed path.
    /// </summary>
    public void DrawFlecheArrowInTempBitmap()
    {
        var genBitmap = GenBitmap.FromSize(new Size2D(1024, 1024), true);
        var genGraphics = GenGraphics.FromBitmap(genBitmap);
        genGraphics.ClearTransparent();
        DrawFlecheVague(
            genGraphics,
            new Point2DF(512f, 512f),
            0f,
            -1f,
            10f,
            nouvellesFlechesDeVague: false,
            meldeTiaDesign: true,
            periodWithDecimal: false);
        var path = "c:\\removeme\\SwellDirectionArrow.png";
        genBitmap.Save(path, GenImageFormat.Png);
    }

    /// <summary>
    /// Builds a closed unit-scale arrow shape. An arc of radius startRadius is sampled every whole
    /// degree around 90°, its exact end angle is added, and a tip is placed at (0, endRadius) on
    /// the arc's axis. DrawFlecheVague then rotates and scales it into place.
    /// </summary>
    private static GenGraphics.GenPath GenerateArrowPath(float startRadius, float endRadius, float widthInDegree)
    {
        var list = new List<Point2DF>();
        // With widthInDegree 30, the arc runs from 75° through 104° in 1° steps, then adds 105°
        // explicitly, giving 31 arc points plus the tip.
        var startAngle = 90f - widthInDegree / 2f;
        var endAngle = 90f + widthInDegree / 2f;
        for (var i = startAngle; i < endAngle; i++)
        {
            var angleInRadian = (double)i * Math.PI / 180.0;
            list.Add(new Point2DF((float)Math.Cos(angleInRadian) * startRadius,
                (float)Math.Sin(angleInRadian) * startRadius));
        }

        var angleInRadian2 = (double)endAngle * Math.PI / 180.0;
        list.Add(new Point2DF((float)Math.Cos(angleInRadian2) * startRadius,
            (float)Math.Sin(angleInRadian2) * startRadius));
        list.Add(new Point2DF(0f, endRadius));
        return new GenGraphics.GenPath(list.ToArray(), true);
    }

    /// <summary>
    /// Fills the area under the filtered swell. Nothing is drawn when that swell is null or has no
    /// visible sample.
    /// </summary>
    public override void DrawBackground()
    {
        if (_SW == null)
            _SW = Stopwatch.StartNew();
        if (_MixedSwellFiltered != null)
        {
            var list = Tools.CreateSwellHeightPrediction(_MixedSwellFiltered, Projection);
            if (list == null)
                return;
            var listOfPoints = list.Select(item => item.Item1).ToList();
            var heightScale = _SW.ElapsedMilliseconds / 1000f;
            heightScale = 1f;
            if (heightScale > 1f)
                heightScale = 1f;
            foreach (var sample in list)
                sample.Item1.Y *= heightScale;
            if (_SurfoLayerGraphics.MeldeTiaDesign)
            {
                var bottom = Projection.ClientRectangle.Bottom;
                var top = Projection.ClientRectangle.Top;
                // Mean period for the shading: -1 (off) when _DarkLongPeriod is false, otherwise 6
                // for spots inside the IsMed box and 10 elsewhere.
                var meanPeriod = !_DarkLongPeriod ? -1f :
                    _IsMed ? 6f : 10f;

                Tools.FillSwellGradientBarWithPeriod(
                    Graphics,
                    list,
                    Projection,
                    (top + bottom) / 2,
                    bottom,
                    TopColorMeldeTiaDesign,
                    BottomColorMeldeTiaDesign,
                    meanPeriod);
            }
            else
            {
                // The non-designer fill needs this resource and throws if it is missing. Its first
                // use also fixes the shared shader cache.
                var genBitmap = ResourceBitmaps.Get("ocean.png");
                if (genBitmap == null)
                    throw new Exception("Bitmap Ocean.jpg could not be loaded, man!");
                Tools.FillSwellGradientBar(Graphics, listOfPoints, Projection, genBitmap);
            }
        }
    }

    /// <summary>
    /// Draws the foreground. Legend mode draws only the flat legend band. Otherwise the order is:
    /// main line, optional raw line, height labels and direction arrows. Then, if MULTI_MODELS is
    /// set, each single swell extracted from the filtered series is drawn as a half-transparent
    /// white line.
    /// </summary>
    public override void Draw()
    {
        if (_SurfoLayerGraphics.IsLegend)
        {
            DrawSwellForLegend(_MixedSwellFiltered);
            return;
        }
        var multiModels = _SurfoLayerGraphics.Options.Has(SurfometerOptions.MULTI_MODELS);
        var rawSwells = _SurfoLayerGraphics.Options.Has(SurfometerOptions.RAW_SWELLS);
        var lineColor = GenColor.Blue;
        if (_SurfoLayerGraphics.MeldeTiaDesign) lineColor = GenColor.White;
        DrawSwellGraphLine(_MixedSwellFiltered, lineColor);
        if (rawSwells)
            DrawSwellGraphLine(_MixedSwellRaw, lineColor);
        DrawSeveralSwellHeightLabels(_MixedSwellFiltered);
        DrawSwellPeriodAndDirection(_MixedSwellFiltered);
        // * on trace en blanc les autres swells
        if (!multiModels) return;
        var singleSwellList = _MixedSwellFiltered.ExtractSingleSwells();
        var isToday = Projection.FirstDate.UtcDate.Date == DateTime.UtcNow.Date;
        foreach (var singleSwell in singleSwellList)
        {
            var whiteAlpha128 = GenColor.FromArgb(128, GenColor.White);
            DrawSwellGraphLine(singleSwell.ToSwell(), whiteAlpha128);
        }
    }

    /// <summary>
    /// Draws a 3-pixel line through the visible samples, dashed when the swell's Type is 0. A null
    /// swell or one with no visible sample draws nothing.
    /// </summary>
    private void DrawSwellGraphLine(Swell swell, GenColor lineColor)
    {
        if (swell != null)
        {
            var dashed = swell.Type == 0;
            var list = Tools.CreateSwellHeightPrediction(swell, Projection);
            if (list != null)
            {
                var points = list.Select(item => item.Item1).ToList();
                Tools.DrawLines(Graphics, points, Projection, 3f, lineColor, dashed);
            }
        }
    }

    /// <summary>
    /// Labels swell heights only when zoomed in (ZoomX above 1), with opacity (ZoomX - 1) / 2. For
    /// example, ZoomX 2 gives 0.5 and an alpha of 127. Only samples on even hours whose X lies
    /// within the client rectangle's left and right edges are labelled.
    /// </summary>
    public void DrawSeveralSwellHeightLabels(Swell swell)
    {
        if (ZoomX > 1f && swell != null)
        {
            var labelOpacity = (ZoomX - 1f) / 2f;
            var alpha = (byte)(labelOpacity * 255f);
            foreach (var item in swell)
                if (item.Date.Hour % 2 == 0)
                {
                    var point2DF = Projection.ToScreen(item.Date, item.Hs);
                    if (!(point2DF.X < (float)ClientRectangle.Left) && !(point2DF.X > (float)ClientRectangle.Right))
                    {
                        // The height is split into digits by truncation: Hs 1.75 gives integerPart
                        // 1 and firstDecimal 7, shown as "1.7".
                        var integerPart = (int)item.Hs;
                        var firstDecimal = (int)((item.Hs - (float)integerPart) * 10f);
                        GenColor.FromArgb(alpha, GenColor.White);
                        var height = 7f;
                        var fontSize = 6f;
                        var num5 = fontSize;
                        var color = GenColor.FromArgb((byte)((double)labelOpacity * 50.0), GenColor.Black);
                        // Draws a 7-pixel black outline, with alpha at most 50 × opacity, and a
                        // white fill of the same radius as the label background.
                        _SurfoLayerGraphics.GenGraphics.DrawCircle(point2DF, height, color);
                        var color2 = GenColor.FromArgb(alpha, GenColor.White);
                        _SurfoLayerGraphics.GenGraphics.FillCircle(point2DF, height, color2);
                        // The text anchor moves up and left by one pixel. The integer is
                        // right-aligned to it, the dot is centred on it, and the decimal starts
                        // one pixel to its right, back at the original X.
                        point2DF = point2DF.Offset(-1f, -1f);
                        var color3 = GenColor.FromArgb(alpha, GenColor.Black);
                        var location = new Point2DF(point2DF.X + 1f, point2DF.Y + 0f);

                        _SurfoLayerGraphics.GenGraphics.DrawText(
                            integerPart.ToString(),
                            CharteGraphique.FontName,
                            fontSize,
                            color3,
                            point2DF,
                            bold: false,
                            GenStringAlignment.Far,
                            GenStringAlignment.Center);
                        _SurfoLayerGraphics.GenGraphics.DrawText(
                            firstDecimal.ToString(),
                            CharteGraphique.FontName,
                            num5,
                            color3,
                            location,
                            bold: false,
                            GenStringAlignment.Near,
                            GenStringAlignment.Center);
                        _SurfoLayerGraphics.GenGraphics.DrawText(
                            ".",
                            CharteGraphique.FontName,
                            fontSize,
                            color3,
                            point2DF,
                            bold: false,
                            GenStringAlignment.Center,
                            GenStringAlignment.Center);
                        var text = $"{integerPart}.{firstDecimal}";
                    }
                }
        }
    }

    /// <summary>
    /// Draws the direction and period arrows for the smoothed top swell. Every exception is
    /// swallowed, so any failure leaves the chart without arrows rather than stopping the render.
    /// </summary>
    public void DrawSwellPeriodAndDirection(Swell topSwellSmooth)
    {
        try
        {
            if (topSwellSmooth == null)
                return;

            var newWaveArrows = _SurfoLayerGraphics.Options.Has(SurfometerOptions.NEW_WAVE_ARROWS);
            if (newWaveArrows)
            {
                // The pixel spacing of the first two samples sets the arrow step. This needs at
                // least two samples; fewer throw and the catch ends the drawing.
                var b = topSwellSmooth[0];
                var fromUtcDate = SuperDate.FromUtcDate(Projection.TimeZoneInfo, b.Date);
                var screenXcalibration = Projection.ToScreenX(fromUtcDate);
                b = topSwellSmooth[1];
                var a = Projection.ToScreenX(SuperDate.FromUtcDate(Projection.TimeZoneInfo, b.Date)) - screenXcalibration;
                // The step doubles until arrows are at least 18 px apart or the step passes 16. A
                // 5 px spacing gives steps 1, 2, 4 and stops at 4 (20 px). A spacing under about
                // 0.6 px ends with a step of 32.
                var x = 1;
                while (a * (float)x < 18f)
                {
                    x *= 2;
                    if (x > 16)
                        break;
                }

                for (var i = 0; i < topSwellSmooth.Count; i += x)
                {
                    b = topSwellSmooth[i];
                    var date = SuperDate.FromUtcDate(Projection.TimeZoneInfo, b.Date);
                    // The projected point is already in screen coordinates.
                    var pos = Projection.ToScreen(date, b.Hs);
                    DrawFlecheVague(Graphics, pos, b.Dir, b.Tp, 0.7f, newWaveArrows,
                        _SurfoLayerGraphics.MeldeTiaDesign);
                }
            }
            else
            {
                // On the local site, two 6 px black dots are drawn ten pixels above the zero line,
                // at 12 and at 24 hours after now.
                if (WebSiteFeatures.Instance.IsLocalSite)
                {
                    UnfinishedCode.Danger("Je suis pas sur qu'il y ait un danger");
                    var date = SuperDate.FromNow(Projection.TimeZoneInfo).AddHours(12);
                    var point2DF = Projection.ToScreen(date, 0f);
                    Graphics.FillEllipse(new Rectangle2DF((int)point2DF.X - 3, (int)point2DF.Y - 10, 6f, 6f),
                        GenColor.Black);

                    date = date.AddHours(12);
                    point2DF = Projection.ToScreen(date, 0f);
                    Graphics.FillEllipse(new Rectangle2DF((int)point2DF.X - 3, (int)point2DF.Y - 10, 6f, 6f),
                        GenColor.Black);
                }

                // Outside the designer style, exactly one arrow is drawn, at the first sample
                // whose arrow tail clears 6 px inside the left edge, and the loop then stops.
                if (!_SurfoLayerGraphics.MeldeTiaDesign)
                {
                    foreach (var b2 in topSwellSmooth)
                    {
                        var date2 = SuperDate.FromUtcDate(Projection.TimeZoneInfo, b2.Date);
                        var point2DF2 = Projection.ToScreen(date2, b2.Hs);
                        var tailX = point2DF2.X;
                        var dirRadians = (double)b2.Dir * Math.PI / 180.0;
                        // cos(90° - Dir) equals sin(Dir). When it is negative, the tail points
                        // left and reaches up to 14 px: Dir 270 moves the tested X 14 px left.
                        var d = Math.PI / 2.0 - dirRadians;
                        if (Math.Cos(d) < 0.0)
                            tailX -= (float)(-Math.Cos(d) * 14.0);
                        var leftMargin = 6;
                        if (_SurfoLayerGraphics.MeldeTiaDesign)
                            leftMargin = 12;
                        if (tailX > (float)(leftMargin + Projection.ClientRectangle.Left))
                        {
                            DrawFlecheVague(Graphics, point2DF2, b2.Dir, b2.Tp, 0.9f, newWaveArrows,
                                _SurfoLayerGraphics.MeldeTiaDesign);

                            break;
                        }
                    }
                }
                else
                {
                    float offsetPixels;
                    if (_SurfoLayerGraphics.MeldeTiaDesign)
                        offsetPixels = 15f + LeftDeadBandWidth;
                    else
                        offsetPixels = 6f;

                    // Picks the date offsetPixels after the chart start and draws one arrow at half
                    // the interpolated height. No arrow is drawn if interpolation yields null.
                    var utcDate = Projection.FirstDate + TimeSpan.FromSeconds(Projection.PixelSpan.TotalSeconds * offsetPixels);
                    var interpolated = topSwellSmooth.GetInterpolated(utcDate.UtcDate);

                    if (interpolated != null)
                    {
                        var date3 = SuperDate.FromUtcDate(Projection.TimeZoneInfo, interpolated.Date);
                        // In the designer style the arrow sits at half the interpolated height,
                        // inside the filled band.
                        var point2DF3 = Projection.ToScreen(date3, interpolated.Hs / 2f);
                        DrawFlecheVague(Graphics, point2DF3, interpolated.Dir, interpolated.Tp, 0.9f, newWaveArrows,
                            _SurfoLayerGraphics.MeldeTiaDesign);
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Draws one direction arrow with the period as text. A period of -1 suppresses the text. In the
    /// designer style fontSize first holds the disc radius.
    /// </summary>
    public void DrawFlecheVague(GenGraphics genGraphics, Point2DF position, float angleDeg, float period, float ratio,
        bool nouvellesFlechesDeVague, bool meldeTiaDesign,
        bool periodWithDecimal = false)
    {
        float fontSize;
        GenColor color = GenColor.Black;
        var screenYCalibration = 999999f;
        if (Projection != null)
            screenYCalibration = Projection.ToScreenY(0f) - 4f;
        if (meldeTiaDesign)
        {
            var startRadius = 1.0f;
            var endRadius = 1.3f;
            var widthInDegree = 30f;
            var genPath = GenerateArrowPath(startRadius, endRadius, widthInDegree);
            var discColor = GenColor.FromArgb(0, 116, 191);
            discColor = FadeColorDueToSmallWidth(discColor, true);
            var rectangle = new Rectangle2DF(position.X, position.Y, 0f, 0f);
            // The disc radius is 13 × ratio: ratio 0.9 gives 11.7 px, and then a text size of
            // (int)(9 × 0.9) = 8.
            fontSize = 13f * ratio;
            rectangle.Inflate(fontSize, fontSize);
            var discBottom = rectangle.Bottom;
            if (discBottom > screenYCalibration)
            {
                // Example: a disc bottom at 105 with the limit at 100 moves the disc and the text
                // position up by 5 px.
                rectangle.Y -= discBottom - screenYCalibration;
                position.Y -= discBottom - screenYCalibration;
            }
            var flecheArrowTemplateRadius = fontSize;
            var offset = new Point2DF(flecheArrowTemplateRadius * 1.1f, flecheArrowTemplateRadius * 1.1f);
            genGraphics.FillEllipse(rectangle, discColor);
            // The unit arrow path is rotated by the direction plus 180° around the disc centre,
            // with 1.1 times the radius passed on both axes, and is filled in the disc colour.
            genGraphics.PushTransformTranslateRotateScale(position, angleDeg + 180f, offset);
            genGraphics.FillPolygon(genPath, discColor, GenGraphics.FillType.Windings);
            genGraphics.PopTransform();
            fontSize = (int)(9f * ratio);
            color = GenColor.White;
            color = FadeColorDueToSmallWidth(color, true);
        }
        else
        {
            GenBitmap genBitmap;
            // New-style bitmaps ignore the given ratio and always use 0.9 and a text size of 6.
            // Old-style bitmaps scale the text with the ratio.
            if (nouvellesFlechesDeVague)
            {
                ratio = 0.9f;
                genBitmap = ResourceBitmaps.Get("flèche_vague_2.png");
                fontSize = 6f;
            }
            else
            {
                genBitmap = ResourceBitmaps.Get("flèche_vague.png");
                fontSize = (int)(9f * ratio);
            }

            // The canvas state is saved before the translate, rotate and scale and restored after,
            // so the image is drawn centred on position and turned by angleDeg. A failed image
            // draw is ignored and the restore still runs.
            genGraphics.Canvas.Save();
            genGraphics.Canvas.Translate(position.X, position.Y);
            genGraphics.Canvas.RotateDegrees(angleDeg);
            genGraphics.Canvas.Scale(ratio, ratio);
            try
            {
                genGraphics.DrawImage(genBitmap,
                    new Point2DF((0f - (float)genBitmap.Size.Width) / 2f, (0f - (float)genBitmap.Size.Height) / 2f));
            }
            catch
            {
            }

            genGraphics.Canvas.Restore();
        }

        if (period != -1f)
        {
            // Period 9.6 is shown as "10s" with old arrows, as "10" with new arrows, and as "9.6"
            // when periodWithDecimal is set.
            var text = ((int)Math.Round(period)).ToString();
            if (!nouvellesFlechesDeVague && !periodWithDecimal)
                text += "s";
            if (periodWithDecimal)
                text = $"{period:0.0}";

            genGraphics.DrawText(
                text,
                "Arial",
                fontSize,
                color,
                position,
                false,
                GenStringAlignment.Center,
                GenStringAlignment.Center);
        }
    }

    /// <summary>
    /// Draws a legend swatch: a flat band at the swell's maximum height (at least 1) spanning the
    /// projection's full date range, filled and then outlined with a 3 px blue line.
    /// </summary>
    public void DrawSwellForLegend(Swell topSwell)
    {
        if (topSwell != null)
        {
            var bottom = Projection.ClientRectangle.Bottom;
            var swellHeightMaximum = topSwell.GetSwellHeightMaximum();
            if (swellHeightMaximum < 1f)
                swellHeightMaximum = 1f;
            var list = new List<DatedPoint>();
            list.Add(new DatedPoint(Projection.FirstDate.UtcDate, swellHeightMaximum));
            list.Add(new DatedPoint(Projection.LastDate.UtcDate, swellHeightMaximum));
            if (_SurfoLayerGraphics.MeldeTiaDesign)
            {
                var top = Projection.ClientRectangle.Top;
                Tools.FillSwellGradientBar(
                    Graphics,
                    list,
                    Projection,
                    (top + bottom) / 2,
                    bottom,
                    TopColorMeldeTiaDesign,
                    BottomColorMeldeTiaDesign);

                Tools.DrawLines(
                    Graphics,
                    list,
                    Projection,
                    3f,
                    GenColor.Blue,
                    false);
            }
            else
            {
                // Outside the designer style, the bitmap fill is drawn first and then overlaid by
                // a vertical gradient from light blue at y 0 to a mostly transparent blue at the
                // bottom. The bitmap fill draws with the cached shader once it exists.
                var genBitmap = ResourceBitmaps.Get("Ocean.jpg");
                Tools.FillSwellGradientBar(
                    Graphics,
                    list,
                    Projection,
                    genBitmap);
                Tools.FillSwellGradientBar(
                    Graphics,
                    list,
                    Projection,
                    0,
                    bottom,
                    GenColor.FromArgb(byte.MaxValue, GenColor.LightBlue),
                    GenColor.FromArgb(28, 100, 100, byte.MaxValue));
                Tools.DrawLines(
                    Graphics,
                    list,
                    Projection,
                    3f,
                    GenColor.Blue,
                    false);
            }
        }
    }
}
