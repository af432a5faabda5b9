/*
 * Draws a polar diagram centred on a position: a circle of diameter SizePixel with a cross through
 * it, and a filled polygon. Each polygon vertex lies along its direction at a distance scaled by
 * the matching height value. White spokes join the centre to every vertex. Directions and heights
 * are parallel lists read by index, filled either from a SwellPolar for one period or passed in
 * directly.
 */
using ReefExplorer;
using Obviria.DAL;
using Obviria.BusinessObjects;
using System;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.GenDrawing;
using GenDrawing;
using System.Collections.Generic;

namespace Obviria.Charting.Layers
{
    public class PolarShape : IShape, IDisposable
    {
        LatLon _Position;
        List<Angle> _Directions;//en degree avec origine nord
        /// <summary>
        /// Radius factor for the direction at the same index; 1 reaches the circle edge.
        /// </summary>
        List<float> _SwellHeights;

        public float SizePixel
        {
            get;
            set;
        }

        public int PenWidth
        {
            get;
            set;
        }

        public GenColor Color
        {
            get;
            set;
        }

        public object BusinessObject
        {
            get;
            set;
        }


        /// <summary>
        /// Unlike the other constructor, this one leaves SizePixel, PenWidth and Color at their
        /// type defaults until a caller sets them.
        /// </summary>
        public PolarShape(LatLon position, SwellPolar polar, float swellPeriod)
        {
            List<SwellPolarItem> items = polar.GetPointsForPeriod(swellPeriod);
            _Position = position;
            _Directions = new List<Angle>();
            _SwellHeights = new List<float>();
            foreach(SwellPolarItem item in items)
            {
                _Directions.Add(item.OutsideSwellDirection);
                _SwellHeights.Add(item.SwellHeightPercentage);
            }
        }

        public PolarShape(LatLon position, List<Angle> directions, List<float> swellHeights)
        {
            this.SizePixel = 200;
            _Position = position;
            _Directions = directions;
            _SwellHeights = swellHeights;
            Color = GenColor.FromArgb(128, GenColor.White);
            this.PenWidth = 1;
        }

        /// <summary>
        /// Every instance reports the same id.
        /// </summary>
        public string UniqueId
        {
            get
            {
                return "POLAR";
            }
        }

        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            // Nothing is drawn if any of these is null. The height list needs at least as many
            // entries as there are directions, or indexing throws.
            if (_Position != null && _Directions != null && _SwellHeights != null)
            {
                Point2DF pix = canvas.PosToPixel(_Position);
                float size2 = SizePixel / 2f;
                Point2DF[] polyPix = new Point2DF[_Directions.Count];
                for (int i = 0; i < _Directions.Count; i++)
                {
                    double angle = _Directions[i].Degree * Math.PI / 180.0;
                    double angle2 = FastMath.Pi2 - angle;
                    double x = -Math.Cos(angle2);
                    double y = Math.Sin(angle2);
                    float height = _SwellHeights[i];
                    // A vertex lies SizePixel/2 × height from the centre; SizePixel 200 and height
                    // 0.5 put it 50 px out.
                    polyPix[i] = new Point2DF(pix.X + (size2 * ((float)x) * height), pix.Y + (size2 * ((float)y) * height));
                }
                genGraphics.DrawEllipse(new Rectangle2DF(pix.X - size2, pix.Y - size2, 2 * size2, 2 * size2), Color, PenWidth);
                genGraphics.DrawLine(new Point2DF(pix.X, pix.Y - size2), new Point2DF(pix.X, pix.Y + size2), Color, this.PenWidth, false, false);
                genGraphics.DrawLine(new Point2DF(pix.X - size2, pix.Y), new Point2DF(pix.X + size2, pix.Y), Color, this.PenWidth, false, false);
                genGraphics.FillPolygon(polyPix, Color, GenGraphics.FillType.ALTERNATE);

                for (int i = 0; i < _Directions.Count; i++)
                {
                    genGraphics.DrawLine(polyPix[i], pix, GenColor.White, 1, false, false);
                }
            }
        }

        public BoundingBox BoundingBox
        {
            get
            {
                // The box covers the centre position only, not the drawn pixel extent.
                return BoundingBox.FromSinglePosition(this._Position);
            }
        }

        public void Dispose()
        {

        }
    }
}
