/*
 * Draws one or more time series as filled area charts with outlined curves, a marker at the
 * current UTC time, and axis labels. Callers choose a vertical scale with InitializeRelativeGraph
 * (a fixed span centred on each series' mean) or InitializeAbsoluteGraph (fixed bounds, optional
 * curved scale), then call SetData per slot and finally Render. SetData stores the series in its
 * slot and rewrites the shared projector's ranges, so the last series set decides the axes for
 * all. Render draws each non-null slot in index order, then the legend.
 */
using Obviria.Core;
using System;
using System.Collections.Generic;

namespace GenDrawing
{
	public class OrthoGraphicsCanvas
	{
		GenGraphics _Graphics;
		Size2D Size;
		OrthoGraphics _OrthoGraphics;

		/// <summary>
		/// Nonzero selects the relative scale in SetData; zero makes SetData use the absolute
		/// bounds below.
		/// </summary>
		double _DesiredDeltaValueForRelativeGraph;

		/// <summary>
		/// One slot per series, pre-filled with null up to nbCollectionsMax; SetData writes by
		/// index, so an index at or above that count throws, and Render skips null slots.
		/// </summary>
		List<OrthoPointCollection> _PointCollections;

		double _MinValueAbsoluteGraph;
		double _MaxValueAbsoluteGraph;

		public bool ModeBuoy { get; set; }

		public GenColor BackgroundColor { set { _BackgroundColor = value; } }
		public GenColor TextColor { get; set; }
		public GenColor TextDiscreteColor { get; set; }
		public GenColor NowColor { get; set; }
		public GenColor LinesColor { set { _LinesColor = value; } }

		GenColor _BackgroundColor;
		GenColor _LinesColor;

		public bool ProportionalStretch { get; set; }

		public OrthoGraphicsCanvas(GenGraphics graphics, Size2D size, int nbCollectionsMax = 1)
		{
			BackgroundColor = GenColor.Black;
			TextColor = GenColor.White;
			// The secondary colours are white at alpha 150 and 100.
			TextDiscreteColor = GenColor.FromArgb(150, TextColor);
			NowColor = GenColor.FromArgb(100, TextColor);
			LinesColor = TextDiscreteColor;
			ProportionalStretch = true;

			_Graphics = graphics;
			_PointCollections = new List<OrthoPointCollection>();
			for (int i = 0; i < nbCollectionsMax; i++)
			{
				_PointCollections.Add(null);
			}

			Size = size;

			OrthoProjector projector = new OrthoProjector();
			// The first projector spans the whole canvas; its date and value ranges keep their
			// defaults until SetData.
			projector.ClientRectangle = new Rectangle2DF(0, 0, (float)size.Width, (float)size.Height);
			_OrthoGraphics = new OrthoGraphics(projector, graphics);
		}




		/// <summary>
		/// Each later SetData centres a span of deltaValue on that series' mean, e.g. delta 2 and
		/// mean 15 give 14..16. The current projector and its rectangle are kept.
		/// </summary>
		public void InitializeRelativeGraph(double deltaValue)
		{
			_DesiredDeltaValueForRelativeGraph = deltaValue;
			_MinValueAbsoluteGraph = 0;
			_MaxValueAbsoluteGraph = 0;
		}


		/// <summary>
		/// Builds a fresh full-canvas projector, so a TopPixelY set earlier is lost and must be set
		/// again after this call; zeroing the delta makes SetData use minValue..maxValue.
		/// </summary>
		public void InitializeAbsoluteGraph(double minValue, double maxValue, bool logKind = false)
		{
			int width = Size.Width;
			int height = Size.Height;

			OrthoProjector projector = new OrthoProjector();
			projector.LogKind = logKind;
			projector.ClientRectangle = new Rectangle2DF(0, 0, width, height);
			_OrthoGraphics = new OrthoGraphics(projector, _Graphics);

			_MinValueAbsoluteGraph = minValue;
			_MaxValueAbsoluteGraph = maxValue;

			_DesiredDeltaValueForRelativeGraph = 0;

		}

		public float TopPixelY
		{
			set
			{
				int width = Size.Width;
				// Keeps the bottom at the canvas height: height 200 and value 30 give a rectangle
				// at y 30, 170 high.
				float height = Size.Height - value;
				_OrthoGraphics.ClientRectangle = new Rectangle2DF(0, value, width, height);
			}
		}

		public void SetData(int index, DateTime[] dates, double[] values, GenColor lineColor, GenColor fillColor)
		{
			OrthoPointCollection points = new OrthoPointCollection();
			points.InitializeFromArrays(dates, values);

			// Mean for the relative scale; with an empty array count is zero and the mean is NaN.
			double averageValue = 0;
			int count = 0;
			for (int i = 0; i < values.Length; i++)
			{
				averageValue += values[i];
				count++;
			}
			averageValue /= count;

			double minValueGraph;
			double maxValueGraph;
			if (_DesiredDeltaValueForRelativeGraph != 0)
			{
				minValueGraph = averageValue - _DesiredDeltaValueForRelativeGraph / 2;
				maxValueGraph = averageValue + _DesiredDeltaValueForRelativeGraph / 2;
			}
			else
			{
				minValueGraph = _MinValueAbsoluteGraph;
				maxValueGraph = _MaxValueAbsoluteGraph;
			}

			OrthoBox orthoBox = points.OrthoBox;

			points.FillColor = fillColor;
			points.LineColor = lineColor;
			_PointCollections[index] = points;
			// Overwrites the shared projector, so with several slots the last call sets the axes
			// every series is drawn against; dates come from the points' box, values from the
			// chosen scale.
			_OrthoGraphics.SetClientRectangle(orthoBox.MinDate, orthoBox.MaxDate, minValueGraph, maxValueGraph);
		}

		public void Render(float expensionCoef = -1)
		{
			// -1 means derive the scale from canvas width; any other value is used as given, e.g.
			// 2 doubles widths and radii.
			if (expensionCoef == -1)
			{
				expensionCoef = GetExtensionCoef();
			}

			if (_PointCollections != null)
			{
				int j = _PointCollections.Count;
				for (int c = 0; c < j; c++)
				{
					OrthoPointCollection points = _PointCollections[c];
					if (points != null)
					{
						// The fill reaches the plot's bottom row and is drawn first so the lines
						// sit on top.
						_OrthoGraphics.FillPolygonBar(points.Points.ToArray(), _OrthoGraphics.ClientRectangle.BottomRight.Y, points.FillColor);
						GenColor lineColor = points.LineColor;
						// A fully transparent line colour skips the outlines; otherwise a wide
						// halo at alpha 76 goes under a thin line in the full colour.
						if (lineColor.A > 0)
						{
							lineColor.A = 76;
							_OrthoGraphics.DrawLines(points.Points.ToArray(), lineColor, 4 * expensionCoef);
							_OrthoGraphics.DrawLines(points.Points.ToArray(), points.LineColor, 1 * expensionCoef);

						}

						// A single point draws no visible polyline, so it gets two concentric
						// dots.
						if (points.Points.Count == 1)
						{
							_OrthoGraphics.FillCircle(points.Points[0], lineColor, 4 * expensionCoef);
							_OrthoGraphics.FillCircle(points.Points[0], points.LineColor, 1 * expensionCoef);
						}

						DateTime timeNow = DateTime.UtcNow;
						// The marker appears only when now lies between the first and last point's
						// dates, which assumes date order; it sits on the nearest point, not an
						// interpolated one.
						if (timeNow <= points.Points[points.Points.Count - 1].Date && timeNow >= points.Points[0].Date)
						{
							int index = points.NearestIndex(timeNow);
							OrthoPoint pointNow = points.Get(index);
							// Buoy mode draws one dot in the line colour; otherwise a
							// fill-coloured dot over a slightly larger NowColor dot leaves a thin
							// rim.
							if (ModeBuoy)
							{
								_OrthoGraphics.FillCircle(pointNow, points.LineColor, 4 * expensionCoef);
							}
							else
							{
								_OrthoGraphics.FillCircle(pointNow, NowColor, 6 * expensionCoef);
								_OrthoGraphics.FillCircle(pointNow, points.FillColor, 5 * expensionCoef);
							}
						}
					}
				}
			}

			DrawLegend();
		}

		public float GetExtensionCoef()
		{
			if (!ProportionalStretch)
			{
				return 1;
			}

			// Scales sizes against a 300-pixel-wide canvas, e.g. width 600 gives 2.
			return Size.Width / 300f;
		}

		public void DrawLegend()
		{
			float expensionCoef = GetExtensionCoef();

			// Font size is 8.75 at scale 1.
			float sizeCoef = 7 * expensionCoef * 1.25f;

			GenColor textColor = GenColor.FromArgb((byte)102, (byte)0, (byte)0, (byte)0);

			float bottomY = _OrthoGraphics.Projector.ClientRectangle.BottomRight.Y;

			//Bottom legend
			if (ModeBuoy)
			{
				DateTime currentDate = _OrthoGraphics.Projector.DateMax;
				int i = 0;
				float x;
				// Steps back six hours at a time from DateMax, labelling -6h, -12h and so on,
				// until a label lands left of pixel 40; the do-while draws at least one label.
				do
				{

					currentDate = currentDate.AddHours(-6);
					i -= 6;
					x = _OrthoGraphics.Projector.PosToPixel(new OrthoPoint(currentDate, 0)).X;
					string text = i.ToString() + "h";
					Obviria.Core.Point2DF point = new Obviria.Core.Point2DF(x, _OrthoGraphics.ClientRectangle.BottomRight.Y - 3);
					_Graphics.DrawText(text, "Arial", sizeCoef, textColor, point, alignementX: GenStringAlignment.Near, alignementY: GenStringAlignment.Far);
				} while (x >= 40);
			}
			else
			{
				// Day names sit at noon from DateMin's day through the day after DateMax, with a
				// tick at each midnight; the array is indexed by DayOfWeek, Sunday first.
				DateTime endDate = _OrthoGraphics.Projector.DateMin.Date.AddHours(12);
				DateTime endDate2 = _OrthoGraphics.Projector.DateMax.Date.AddDays(1);
				while (endDate <= endDate2)
				{
					string[] days = { "Dim", "Lun", "Mar", "Mer", "Jeu", "Ven", "Sam" };
					string res = days[(int)endDate.DayOfWeek];

					Obviria.Core.Point2DF pt = _OrthoGraphics.Projector.PosToPixel(new OrthoPoint(endDate, 0));
					pt.Y = bottomY - 5;
					_Graphics.DrawText(res, "Arial", sizeCoef, TextDiscreteColor, pt, alignementX: GenStringAlignment.Center, alignementY: GenStringAlignment.Far);

					float posX = _OrthoGraphics.Projector.PosToPixel(new OrthoPoint(endDate.AddHours(-12), 0)).X;
					Obviria.Core.Point2DF ptA = new Obviria.Core.Point2DF(posX, bottomY);
					Obviria.Core.Point2DF ptB = new Obviria.Core.Point2DF(posX, bottomY - 5);
					_Graphics.DrawLine(ptA, ptB, TextDiscreteColor, 1 * expensionCoef);

					endDate = endDate.AddDays(1);
				}
			}

			//Left legend

			double minValue = _OrthoGraphics.Projector.ValueMin;
			double maxValue = _OrthoGraphics.Projector.ValueMax;

			// Value span covered by about 16 scaled pixels picks the grid step: range 0..10 over
			// 200 pixels at scale 1 gives 0.8, hence step 1.
			double aux1 = (maxValue - minValue) / _OrthoGraphics.Projector.ClientRectangle.Height * 16 * expensionCoef;
			double divider;
			if (aux1 < 0.1)
			{
				divider = 0.1;
			}
			else if (aux1 <= 0.5)
			{
				divider = 0.5;
			}
			else
			{
				divider = 1;
			}

			// Snapping to a multiple of the step keeps labels round; the start may sit up to half
			// a step below ValueMin.
			minValue = Math.Round(minValue / divider) * divider;
			double currValue = minValue;
			while (currValue < maxValue)
			{
				// Zero gets no line or label.
				if (currValue != 0)
				{
					if (ModeBuoy)
					{
						// With step 1, values under 5 drop half a step before the step is added
						// back, so the loop walks 0.5, 1, 1.5 … 4, then 5, 6; labels go to 0.5, 1,
						// 1.5, 2, 3, 4 and 5.
						if (currValue < 5 && divider == 1)
						{
							currValue -= 0.5;
						}

						bool isMiddle = ((int)currValue != currValue);

						DateTime timeNow = DateTime.MinValue;
						// Only the y coordinate of this projection is used.
						Obviria.Core.Point2DF pt = _OrthoGraphics.Projector.PosToPixel(new OrthoPoint(timeNow, currValue));
						// Truncating y and adding 0.5 centres the thin line on a pixel row.
						pt.Y = (float)(int)pt.Y;

						// Lines fade toward the top: at y 100 of height 200, alpha is 255 × 0.5 ×
						// 0.3, about 38.
						float alpha = pt.Y / _OrthoGraphics.ClientRectangle.Height;

						Obviria.Core.Point2DF ptA = new Obviria.Core.Point2DF(10 * expensionCoef, pt.Y + 0.5f);
						if (isMiddle)
						{
							// Half-step lines start further right to look shorter.
							ptA.X = 15 * expensionCoef;
						}
						Obviria.Core.Point2DF ptB = new Obviria.Core.Point2DF(_OrthoGraphics.ClientRectangle.BottomRight.X, pt.Y + 0.5f);
						GenColor lineColor = GenColor.FromArgb((byte)(255 * alpha * 0.3), (byte)0, (byte)0, (byte)0);
						_Graphics.DrawLine(ptA, ptB, lineColor, 0.5f);

						string strValue = currValue.ToString() + " ";
						if (currValue <= 5 && currValue != 2.5 && currValue != 3.5 && currValue != 4.5)
						{
							Obviria.Core.Point2DF pt_ = new Obviria.Core.Point2DF(2 * expensionCoef, pt.Y);
							_Graphics.DrawText(strValue, "Arial", sizeCoef, textColor, pt_, alignementX: GenStringAlignment.Near, alignementY: GenStringAlignment.Center);
						}
					}
					else
					{
						DateTime timeNow = DateTime.MinValue;
						Obviria.Core.Point2DF pt = _OrthoGraphics.Projector.PosToPixel(new OrthoPoint(timeNow, currValue));
						Obviria.Core.Point2DF ptA = new Obviria.Core.Point2DF(0, pt.Y);
						Obviria.Core.Point2DF ptB = new Obviria.Core.Point2DF(3, pt.Y);
						_Graphics.DrawLine(ptA, ptB, TextDiscreteColor, 1 * expensionCoef);

						string strValue = currValue.ToString() + " ";
						Obviria.Core.Point2DF pt_ = new Obviria.Core.Point2DF(5, pt.Y);

						// Labels too close to the bottom, where the day names sit, are skipped
						// while the tick is still drawn.
						if (pt_.Y < bottomY - 10 - sizeCoef)
						{
							_Graphics.DrawText(strValue, "Arial", sizeCoef, TextDiscreteColor, pt_, alignementX: GenStringAlignment.Near, alignementY: GenStringAlignment.Near);
						}
					}
				}

				currValue += divider;
			}
		}
	}

	public struct OrthoPoint
	{
		public DateTime Date;
		public double Value;
		public OrthoPoint(DateTime date, double value)
		{
			Date = date;
			Value = value;
		}
	}

	/// <summary>
	/// One series' points with its colours and a box computed when the points load; Points stays
	/// null until InitializeFromArrays runs.
	/// </summary>
	class OrthoPointCollection
	{
		internal OrthoBox OrthoBox { get { return _OrthoBox; } set { _OrthoBox = value; } }
		private OrthoBox _OrthoBox;

		public List<OrthoPoint> Points;

		public GenColor FillColor { get { return _FillColor; } set { _FillColor = value; } }
		private GenColor _FillColor;

		public GenColor LineColor { get { return _LineColor; } set { _LineColor = value; } }
		private GenColor _LineColor;

		public OrthoPointCollection()
		{
			LineColor = GenColor.Black;
			FillColor = GenColor.Transparent;
		}

		public int NearestIndex(DateTime date)
		{
			int res = 0;
			double minDeltaTimeMs = 9.999999e+6;
			int count = Points.Count;
			// Linear scan for the smallest absolute time gap; only a strictly smaller gap replaces
			// the best, so ties keep the earliest index. Needs at least one point.
			minDeltaTimeMs = Math.Abs((Points[0].Date - date).TotalMilliseconds);
			for (int i = 1; i < count; i++)
			{
				double currTimeMs = Math.Abs((Points[i].Date - date).TotalMilliseconds);
				if (currTimeMs < minDeltaTimeMs)
				{
					minDeltaTimeMs = currTimeMs;
					res = i;
				}
			}

			return res;
		}

		public OrthoPoint Get(int index)
		{
			return Points[index];
		}

		public void InitializeFromArrays(DateTime[] epochDates, double[] values)
		{
			Points = new List<OrthoPoint>();
			// values must be at least as long as epochDates; extra values are ignored.
			int count = epochDates.Length;
			for (int i = 0; i < count; i++)
			{
				Points.Add(new OrthoPoint(epochDates[i], values[i]));
			}

			OrthoBox = GenDrawing.OrthoBox.CreateFromPoints(Points);
		}
	}

	/// <summary>
	/// Maps a date/value pair linearly into ClientRectangle: x grows with date, y with value from
	/// the bottom edge.
	/// </summary>
	public class OrthoProjector
	{
		public DateTime DateMin;
		public DateTime DateMax;
		public bool LogKind;
		public double ValueMin;
		public double ValueMax;

		public OrthoProjector()
		{
			DateMin = DateTime.MinValue;
			DateMax = DateTime.MaxValue;
			ValueMin = 0;
			ValueMax = 0;
		}

		public Obviria.Core.Rectangle2DF ClientRectangle { get; set; }

		private double LogKindFunc(double val)
		{
			// Scaled by 12 first; 0.5 maps to about 0.88 and 1 to about 0.95, so lower values take
			// most of the height.
			val *= 12;
			return (-0.00004 * Math.Pow(val, 4) + 0.002 * Math.Pow(val, 3) - 0.0371 * Math.Pow(val, 2) + 0.306 * val - 0.0031);
		}

		public Obviria.Core.Point2DF PosToPixel(OrthoPoint pt)
		{
			// A date halfway through the range gives 0.5 and x at the rectangle's middle; equal
			// bounds, such as the default 0..0 value range, give infinite or NaN coordinates.
			double xd = (pt.Date - DateMin).TotalMilliseconds / (DateMax - DateMin).TotalMilliseconds;
			double x = ClientRectangle.X + ClientRectangle.Width * xd;
			double yd = (pt.Value - ValueMin) / (ValueMax - ValueMin);

			if (LogKind)
			{
				yd = LogKindFunc(yd);
			}
			// 1 - yd flips the axis, since pixel y grows downward: ValueMin lands on the bottom
			// edge, ValueMax on the top.
			double y = ClientRectangle.Y + ClientRectangle.Height * (1 - yd);

			return new Obviria.Core.Point2DF((float)x, (float)y);
		}
	}

}
