/*
 * Draws date-versus-value charts onto a GenGraphics surface through an OrthoGraphics wrapper. The
 * constructor fixes a number of series slots and a default projector. InitializeRelativeGraph or
 * InitializeAbsoluteGraph then chooses how the value range is set, and SetData fills one slot and
 * passes that series' date span plus the chosen value range to OrthoGraphics.
 * AutoComputeMinMaxDatesBound can instead write bounds straight into the projector from all
 * series. Render draws each series' fill, its outline and a current-time marker, then DrawLegend
 * adds time ticks and a value scale, all sized by the width-based GetExtensionCoef.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core;

namespace GenDrawing
{
    public class OrthoGraphicsCanvas
    {
        GenGraphics _Graphics = null;
        Size2D Size;

        OrthoGraphics _OrthoGraphics;
        /// <summary>
        /// Non-zero means relative mode, where SetData centres a window of this height on the
        /// series mean; zero means SetData uses the two absolute bound fields.
        /// </summary>
        double _DesiredDeltaValueForRelativeGraph = 0;
        /// <summary>
        /// Selects the alternate legend and marker style: hour offsets counted back from the latest
        /// date, shaded value lines and a plain dot at the current time.
        /// </summary>
        public bool ModeBuoy { get; set; }

        /// <summary>
        /// Holds one slot per series, sized by the constructor and pre-filled with null; null slots
        /// are skipped when drawing and when computing bounds.
        /// </summary>
        List<OrthoPointCollection> _PointCollections;
        double _MinValueAbsoluteGraph;
        double _MaxValueAbsoluteGraph;

        public GenColor BackgroundColor { get; set; }
        public GenColor TextColor { get; set; }
        public GenColor TextDiscreteColor { get; set; }
        public GenColor NowColor { get; set; }
        public GenColor LinesColor { get; set; }

        public OrthoGraphics OrthoGraphics
        {
            get
            {
                return _OrthoGraphics;
            }
        }

        public bool ProportionalStretch { get; set; }

        /// <summary>
        /// The discrete and now colours are derived from TextColor at alpha 150 and 100, and
        /// LinesColor takes TextDiscreteColor. They are set once here, so assigning a new TextColor
        /// later leaves them unchanged.
        /// </summary>
        public OrthoGraphicsCanvas(GenGraphics graphics, Size2D size, int nbCollectionsMax = 1)
        {
            BackgroundColor = GenColor.Black;
            TextColor = GenColor.White;
            TextDiscreteColor = GenColor.FromArgb(150, this.TextColor);
            NowColor = GenColor.FromArgb(100, this.TextColor);
            LinesColor = TextDiscreteColor;

            ProportionalStretch = true;

            _Graphics = graphics;

            _PointCollections = new List<OrthoPointCollection>();
            for (int k = 0; k < nbCollectionsMax; k++)
            {
                _PointCollections.Add(null);
            }

            this.Size = size;

            OrthoProjector projector = new OrthoProjector();
            projector.ClientRectangle = new Rectangle2DF(0, 0, size.Width, size.Height);
            _OrthoGraphics = new OrthoGraphics(projector, graphics);
        }

        public void InitializeRelativeGraph(double deltaValue)
        {
            _DesiredDeltaValueForRelativeGraph = deltaValue;
            _MinValueAbsoluteGraph = 0;
            _MaxValueAbsoluteGraph = 0;
        }

        /// <summary>
        /// Replaces _OrthoGraphics with one whose projector uses logKind, which discards any
        /// earlier TopPixelY, so set TopPixelY after this call. Clearing the delta switches SetData
        /// to these fixed bounds.
        /// </summary>
        public void InitializeAbsoluteGraph(double minValue, double maxValue, bool logKind = false)
        {
            int width = this.Size.Width;
            int height = this.Size.Height;

            OrthoProjector projector = new OrthoProjector();
            projector.LogKind = logKind;
            projector.ClientRectangle = new Rectangle2DF(0, 0, width, height);
            _OrthoGraphics = new OrthoGraphics(projector, _Graphics);

            _MinValueAbsoluteGraph = minValue;
            _MaxValueAbsoluteGraph = maxValue;
            _DesiredDeltaValueForRelativeGraph = 0;
        }

        /// <summary>
        /// Write-only. It trims the drawing area from the top: a 300x200 canvas with a value of 20
        /// gives a rectangle at y 20 with a height of 180.
        /// </summary>
        public float TopPixelY
        {
            set
            {
                var width = this.Size.Width;
                var height = this.Size.Height - value;

                _OrthoGraphics.ClientRectangle = new Rectangle2DF(0, value, width, height);
            }
        }

        /// <summary>
        /// index must be below the slot count given to the constructor. With a delta of 10 and a
        /// mean of 20 the value range is 15 to 25; otherwise it is the stored absolute bounds. Each
        /// call passes only this series' own date span to SetClientRectangle.
        /// </summary>
        public void SetData(int index, DateTime[] dates, double[] values, GenColor lineColor, GenColor fillColor)
        {
            OrthoPointCollection collection = new OrthoPointCollection();

            collection.InitializeFromArrays(dates, values);

            double moyValue = 0;
            int nb = 0;
            for (int k = 0; k < values.Length; k++)
            {
                moyValue += values[k];
                nb++;
            }

            moyValue /= nb;

            double minAbsolute;
            double maxAbsolute;
            if (_DesiredDeltaValueForRelativeGraph != 0)
            {
                minAbsolute = moyValue - _DesiredDeltaValueForRelativeGraph / 2;
                maxAbsolute = moyValue + _DesiredDeltaValueForRelativeGraph / 2;
            }
            else
            {
                minAbsolute = _MinValueAbsoluteGraph;
                maxAbsolute = _MaxValueAbsoluteGraph;
            }

            var box = collection.OrthoBox;

            collection.FillColor = fillColor;
            collection.LineColor = lineColor;

            _PointCollections[index] = collection;

            _OrthoGraphics.SetClientRectangle(box.MinDate, box.MaxDate, minAbsolute, maxAbsolute);
        }

        /// <summary>
        /// Scans every point of every non-null series. The value bounds start at 0, so zero always
        /// lies inside the range: values 5 to 9 give ValueMin 0 and ValueMax 9. With no points, the
        /// dates stay at DateTime.MaxValue and MinValue.
        /// </summary>
        public void AutoComputeMinMaxDatesBound()
        {
            double maxValue = 0;
            double minValue = 0;

            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;

            if (_PointCollections != null)
            {
                int count = _PointCollections.Count;
                for (int k = 0; k < count; k++)
                {
                    OrthoPointCollection collection = _PointCollections[k];
                    if (collection != null)
                    {
                        foreach (OrthoPoint pt in collection.Points)
                        {
                            if (pt.Value > maxValue)
                            {
                                maxValue = pt.Value;
                            }
                            if (pt.Value < minValue)
                            {
                                minValue = pt.Value;
                            }
                            if (pt.Date > maxDate)
                            {
                                maxDate = pt.Date;
                            }
                            if (pt.Date < minDate)
                            {
                                minDate = pt.Date;
                            }
                        }
                    }
                }

                _OrthoGraphics.Projector.ValueMax = maxValue;
                _OrthoGraphics.Projector.ValueMin = minValue;
                _OrthoGraphics.Projector.DateMin = minDate;
                _OrthoGraphics.Projector.DateMax = maxDate;
            }
        }

        /// <summary>
        /// -1 means the coefficient is computed from the canvas width. Each series is filled down
        /// to the bottom of the client rectangle before its outline is drawn, so the lines sit
        /// above the fill.
        /// </summary>
        public void Render(float expensionCoef = -1)
        {
            if (expensionCoef == -1) expensionCoef = GetExtensionCoef();

            if (_PointCollections != null)
            {
                int count = _PointCollections.Count;
                for (int k = 0; k < count; k++)
                {
                    OrthoPointCollection collection = _PointCollections[k];
                    if (collection != null)
                    {
                        _OrthoGraphics.FillPolygonBar(collection.Points.ToArray(), _OrthoGraphics.ClientRectangle.BottomRight.Y, collection.FillColor);

                        GenColor lineColor = collection.LineColor;
                        // A transparent line colour skips both outlines. Otherwise a stroke four
                        // times as wide at alpha 76 is drawn first, as a halo under the one-unit
                        // line.
                        if (lineColor.A > 0)
                        {
                            lineColor.A = 76;
                            _OrthoGraphics.DrawLines(collection.Points.ToArray(), lineColor, 4 * expensionCoef);
                            _OrthoGraphics.DrawLines(collection.Points.ToArray(), collection.LineColor, 1 * expensionCoef);
                        }
                        // A single point gives no segment, so it is shown as the same
                        // halo-and-core pair, drawn as dots.
                        if (collection.Points.Count == 1)
                        {
                            _OrthoGraphics.FillCircle(collection.Points[0], lineColor, 4 * expensionCoef);
                            _OrthoGraphics.FillCircle(collection.Points[0], collection.LineColor, 1 * expensionCoef);
                        }

                        var now = DateTime.UtcNow;
                        // The current-time marker needs UtcNow between the first and last point
                        // dates, so points are expected in date order; the point nearest in time
                        // gets the marker.
                        if ((now <= collection.Points[collection.Points.Count - 1].Date) && (now >= collection.Points[0].Date))
                        {
                            int index = collection.NearestIndex(now);
                            OrthoPoint pt = collection.Get(index);

                            if (this.ModeBuoy)
                            {
                                _OrthoGraphics.FillCircle(pt, collection.LineColor, 4 * expensionCoef);
                            }
                            else
                            {
                                _OrthoGraphics.FillCircle(pt, this.NowColor, 6 * expensionCoef);
                                _OrthoGraphics.FillCircle(pt, collection.FillColor, 5 * expensionCoef);
                            }
                        }
                    }
                }
            }

            DrawLegend();
        }

        /// <summary>
        /// Returns width / 300, e.g. 1.0 at 300 px and 2.0 at 600 px, or 1 when ProportionalStretch
        /// is off; the sizes in this class are multiplied by it.
        /// </summary>
        public float GetExtensionCoef()
        {
            if (!this.ProportionalStretch)
            {
                return 1;
            }

            return this.Size.Width / 300f;
        }
        /// <summary>
        /// The font size is scaled like the other sizes, so 8 becomes 16 on a 600 px canvas.
        /// </summary>
        public void DrawText(DateTime date, double value, string text, float fontSize = 8)
        {
            fontSize *= GetExtensionCoef();

            OrthoPoint pt = new OrthoPoint(date, value);
            _OrthoGraphics.DrawText(text, "Arial", fontSize, this.TextColor, GenColor.Transparent, pt, false, GenStringAlignment.Near, 0);
        }

        /// <summary>
        /// pointSize is a diameter; half of the scaled size is passed to FillCircle.
        /// </summary>
        public void DrawPoint(DateTime date, double value, float pointSize)
        {
            pointSize *= GetExtensionCoef();

            OrthoPoint pt = new OrthoPoint(date, value);
            _OrthoGraphics.FillCircle(pt, this.TextDiscreteColor, pointSize / 2);
        }

        public void DrawLegend()
        {
            float extensionCoef = GetExtensionCoef();
            // Seven points scaled, times 1.25, which gives 8.75 at a coefficient of 1.
            float fontSize = 7 * extensionCoef * 1.25f;

            GenColor color = GenColor.FromArgb(0x66, 0x00, 0x00, 0x00);

            float bottomY = _OrthoGraphics.Projector.ClientRectangle.BottomRight.Y;

            // Walks back from DateMax in 6-hour steps, labelling -6h, -12h and so on. The test
            // follows the draw, so the first label left of x 40 is still drawn before the walk
            // stops.
            if (this.ModeBuoy)
            {
                DateTime dt = _OrthoGraphics.Projector.DateMax;
                int hour = 0;
                float x;
                do
                {
                    dt = dt.AddHours(-6);
                    hour -= 6;

                    x = _OrthoGraphics.Projector.PosToPixel(new OrthoPoint(dt, 0)).X;

                    string minStr = hour.ToString() + "h";
                    Point2DF origin2 = new Point2DF(x, _OrthoGraphics.ClientRectangle.BottomRight.Y - 3);
                    _Graphics.DrawText(minStr, "Arial", fontSize, color, origin2, false, GenStringAlignment.Near, GenStringAlignment.Far);
                } while (x >= 40);
            }
            else
            {

                // Each day from noon of DateMin's day to midnight after DateMax's day gets its
                // weekday name at noon, indexed by DayOfWeek with Sunday as 0. It also gets a
                // 5-pixel tick twelve hours earlier, at that day's midnight.
                var dtMin = _OrthoGraphics.Projector.DateMin.Date.AddHours(12);
                var dtMax = _OrthoGraphics.Projector.DateMax.Date.AddDays(1);
                for (var dt = dtMin; dt <= dtMax; dt = dt.AddDays(1))
                {
                    string weekStr = new[] { "Dim", "Lun", "Mar", "Mer", "Jeu", "Ven", "Sam" }[(int)dt.DayOfWeek];
                    var pt = _OrthoGraphics.Projector.PosToPixel(new OrthoPoint(dt, 0));

                    pt.Y = bottomY - 5;

                    _Graphics.DrawText(weekStr, "Arial", fontSize, this.TextDiscreteColor, pt, false, GenStringAlignment.Center, GenStringAlignment.Far);

                    float x = _OrthoGraphics.Projector.PosToPixel(new OrthoPoint(dt.AddHours(-12), 0)).X;

                    Point2DF pt1 = new Point2DF(x, bottomY);
                    Point2DF pt2 = new Point2DF(x, bottomY - 5);

                    _Graphics.DrawLine(pt1, pt2, this.TextDiscreteColor, 1 * extensionCoef, false);
                }
            }

            double cur = _OrthoGraphics.Projector.ValueMin;
            double max = _OrthoGraphics.Projector.ValueMax;

            // A is the value span covered by 16 scaled pixels, and it picks the step: for values 0
            // to 10 on 200 px at a coefficient of 1, A is 0.8 and the step is 1.
            double A = (max - cur) / _OrthoGraphics.Projector.ClientRectangle.Height * 16 * extensionCoef;

            double delta;
            if (A < 0.1)
            {
                delta = 0.1;
            }
            else if (A <= 0.5)
            {
                delta = 0.5;
            }
            else
            {
                delta = 1;
            }
            // Snaps the start to a multiple of the step, so 0.23 with a step of 0.1 becomes 0.2;
            // the value 0 itself is skipped in the loop.
            cur = Math.Round(cur / delta) * delta;

            for (; cur < max; cur += delta)
            {
                if (cur != 0)
                {
                    if (this.ModeBuoy)
                    {
                        // Together with the loop's +1, this puts lines below 5 every half unit:
                        // starting at 1, they fall at 0.5, 1, 1.5 up to 4, then at 5, 6 and on.
                        if (cur < 5 && delta == 1)
                        {
                            // With the 1-unit step, below 5 the value is shifted back by half a
                            // step inside the loop.
                            cur -= 0.5;
                        }

                        // True for half values, whose lines start at 15 instead of 10 scaled
                        // pixels and so are shorter.
                        bool depart = ((int)cur != cur);

                        DateTime dt = DateTime.MinValue;

                        var pt = _OrthoGraphics.Projector.PosToPixel(new OrthoPoint(dt, cur));
                        // The y is truncated to a whole pixel, and the 0.5-wide line is drawn half
                        // a pixel below it.
                        pt.Y = (int)pt.Y;

                        // Alpha grows with depth: at half height the ratio is 0.5 and the alpha is
                        // 255 * 0.5 * 0.3, cast to 38, so lower lines are darker.
                        float ratio = pt.Y / _OrthoGraphics.ClientRectangle.Height;

                        Point2DF pt1 = new Point2DF(10 * extensionCoef, pt.Y + 0.5f);
                        if (depart)
                            pt1.X = 15 * extensionCoef;

                        Point2DF pt2 = new Point2DF(_OrthoGraphics.ClientRectangle.BottomRight.X, pt.Y + 0.5f);

                        GenColor ptColor = GenColor.FromArgb((byte)((255f * ratio) * 0.3), 0x00, 0x00, 0x00);

                        _Graphics.DrawLine(pt1, pt2, ptColor, 0.5f, false);

                        string val = cur.ToString() + " ";

                        // Only values up to 5 are labelled, and 2.5, 3.5 and 4.5 get no text.
                        if (cur <= 5 && cur != 2.5 && cur != 3.5 && cur != 4.5)
                        {
                            Point2DF origin2 = new Point2DF(2 * extensionCoef, pt.Y);

                            _Graphics.DrawText(val, "Arial", fontSize, color, origin2, false, GenStringAlignment.Near, GenStringAlignment.Center);
                        }
                    }
                    else
                    {
                        // Only the Y of the projection is read here, and the date argument has no
                        // effect on it.
                        DateTime dt = DateTime.MinValue;

                        var pt = _OrthoGraphics.Projector.PosToPixel(new OrthoPoint(dt, cur));

                        Point2DF pt1 = new Point2DF(0, pt.Y);
                        Point2DF pt2 = new Point2DF(3, pt.Y);

                        _Graphics.DrawLine(pt1, pt2, this.TextDiscreteColor, 1 * extensionCoef, false);

                        string val = cur.ToString() + " ";

                        Point2DF origin2 = new Point2DF(5, pt.Y);
                        // Labels that would fall within 10 + fontSize pixels of the bottom are
                        // skipped, leaving that band to the weekday labels drawn at bottomY - 5.
                        if (origin2.Y < bottomY - 10 - fontSize)
                        {
                            _Graphics.DrawText(val, "Arial", fontSize, this.TextDiscreteColor, origin2, false, GenStringAlignment.Near, GenStringAlignment.Near);
                        }
                    }
                }
            }
        }
    }
}
