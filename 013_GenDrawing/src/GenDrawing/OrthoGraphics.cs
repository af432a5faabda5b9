/*
 * Turns date/value points into pixel coordinates through an OrthoProjector and passes the pixels
 * to a GenGraphics surface for drawing. SetClientRectangle and the ClientRectangle property write
 * the projector's date range, value range and pixel rectangle, so both must be set before draw
 * calls give meaningful positions. Each drawing method projects every point first, then makes one
 * graphics call.
 */
using System;

namespace GenDrawing
{
	public class OrthoGraphics
	{
		public OrthoGraphics( OrthoProjector orthoProjector, GenGraphics graphics)
		{
			_Projector = orthoProjector;
			GenGraphics = graphics;
		}

		public void SetClientRectangle(DateTime dateMin, DateTime dateMax, double minValue, double maxValue)
		{
			_Projector.DateMin = dateMin;
			_Projector.DateMax = dateMax;
			_Projector.ValueMin = minValue;
			_Projector.ValueMax = maxValue;
		}

		public OrthoProjector Projector { get { return _Projector; } }

		private GenGraphics _GenGraphics;
		/// <summary>
		/// Write-only; the drawing methods read the backing field, so a graphics object must be set
		/// here or in the constructor before any draw.
		/// </summary>
		public GenGraphics GenGraphics
		{
			set
			{
				_GenGraphics = value;
			}
		}

		public Obviria.Core.Rectangle2DF ClientRectangle
		{
			get { return _Projector.ClientRectangle; }
			set { _Projector.ClientRectangle = value; }
		}

		OrthoProjector _Projector;






		public void DrawLines(OrthoPoint[] positions, GenColor color, float width = 1, bool dash = false)
		{
			Obviria.Core.Point2DF[] points = new Obviria.Core.Point2DF[positions.Length];
			for (int i = 0; i < positions.Length; i++)
			{
				points[i] = _Projector.PosToPixel(positions[i]);
			}

			_GenGraphics.DrawLines(points, color, width, dash);
		}


		public void FillPolygonBar(OrthoPoint[] positions, float bottomY, GenColor color)
		{
			Obviria.Core.Point2DF[] points = new Obviria.Core.Point2DF[positions.Length + 2];
			for (int i = 0; i < positions.Length; i++)
			{
				points[i] = _Projector.PosToPixel(positions[i]);
			}
			// Closes the shape downward: two extra points drop from the last and first projected
			// points to bottomY, so a curve over x 10..90 becomes a band down to that row;
			// positions needs at least one point.
			points[positions.Length] = new Obviria.Core.Point2DF(points[positions.Length - 1].X, bottomY);
			points[positions.Length + 1] = new Obviria.Core.Point2DF(points[0].X, bottomY);

			_GenGraphics.FillPolygon(points, color, GenDrawing.GenGraphics.FillType.Windings);
		}


		public void FillCircle(OrthoPoint position, GenColor color, float radiusPixel)
		{
			Obviria.Core.Point2DF pt = _Projector.PosToPixel(position);
			// The square bounding box is centred on the projected point: radius 4 at (50, 20)
			// gives x 46, y 16, width and height 8.
			Obviria.Core.Rectangle2DF r = new Obviria.Core.Rectangle2DF(pt.X - radiusPixel, pt.Y - radiusPixel, 2 * radiusPixel, 2 * radiusPixel);
			_GenGraphics.FillEllipse(r, color);
		}
	}


}
