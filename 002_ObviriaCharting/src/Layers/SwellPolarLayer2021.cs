/*
 * Draws a swell polar around its surf spot as outlines rather than shaded slots. For each period,
 * a red polyline traces a circle at the inner radius and a blue stepped polyline moves outward
 * with each slot's percentage, and with FilledPolygons set the band between them is filled. All
 * periods share the same radii, so their curves overlap. Text rows in the top-left then list each
 * period's maximum percentage and its angle, followed by the result of applying the polar to a
 * unit-height swell from 110°. Construction and grouping work as in SwellPolarLayer.
 */
using GenDrawing;
using Ninject;
using ReefExplorer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreGeo;

using Obviria.DAL;

namespace Obviria.Charting.Layers
{
    public class SwellPolarLayer2021 : GeoLayer, IGeoLayerObsoletDrawing
    {
        /// <summary>
        /// When true, the band between the red and blue outlines is filled in white at alpha 100.
        /// </summary>
        public bool FilledPolygons { get; set; }

        SwellPolar _SwellPolar;
        ISurfSpotDAL _SurfSpotDAL;
        IDataModelDAL _DataModelDAL;
        ISurfSpotStatDAL _SurfSpotStatDAL;

        public SwellPolarLayer2021(SwellPolar swellPolar)
        {
            _SwellPolar = swellPolar;
            _SurfSpotDAL = MelnerioNinject.Get<ISurfSpotDAL>();
            _DataModelDAL = MelnerioNinject.Get<IDataModelDAL>();
            _SurfSpotStatDAL = MelnerioNinject.Get<ISurfSpotStatDAL>();
            string spotName = _SurfSpotDAL.Get(_SwellPolar.SurfSpotFID).SpotName;

            DataModel dataModel = _DataModelDAL.Get(_SwellPolar.DataModelFID);
            string dataModelName = "(Unknown)";
            if (dataModel != null)
                dataModelName = dataModel.ModelName;

            Group = "SwellPolar " + spotName + " / " + dataModelName;
            
            this.Threaded = true;
        }

     
        public override ChartLayerPriority Priority
        {
            get { return ChartLayerPriority.Data; }
        }

        public void ObsoletDraw(IGeoCanvas canvas, GenGraphics graphics)
        {
            List<Point2DF> innerPixels = new List<Point2DF>();
            List<Point2DF> outerPixels = new List<Point2DF>();

            // Radii scale with the larger canvas side, e.g. 800 px gives 8, turning 25 and 45 into
            // 200 and 360 px.
            float proportionalMultiplicateur = Math.Max(canvas.CanvasSize.Width, canvas.CanvasSize.Height) / 100.0f;

            float innerRay = 25.0f;
            float outerRay = 45.0f;
            
            SurfSpot spot = _SurfSpotDAL.Get(_SwellPolar.SurfSpotFID);
            Point2DF center = canvas.PosToPixel(spot.Position);
             
            foreach( float period in _SwellPolar.Periods)
            {
                SwellPolarSinglePeriod singlePeriod = _SwellPolar.Polars[period];
                double directionResolution = singlePeriod.DirectionResolution.Degree180Arrondi2Decimals;

                List<Point2DF> innerPoints = new List<Point2DF>();
                List<Point2DF> outerPoints = new List<Point2DF>();

                // Each slot i adds one vertex at direction i × resolution to outerPoints and two
                // vertices to innerPoints.
                for(int i=0; i<singlePeriod.InsideSwellHeightPercentages.Length;i++)
                {
                    double direction = i * directionResolution;

                    // The previous slot wraps around, so slot 0 pairs with the last slot.
                    int j = i-1;
                    if (j < 0)
                        j += singlePeriod.InsideSwellHeightPercentages.Length;
                    double previousSlotPercent = singlePeriod.InsideSwellHeightPercentages[j];
                    double currentSlotPercent = singlePeriod.InsideSwellHeightPercentages[i];

                    // 90 minus the direction, with y subtracted below, puts 0° at the top and 90°
                    // to the right.
                    double angle = (90.0 - direction) * Math.PI / 180.0;

                    // ray is a fraction of the way from innerRay to outerRay; 0 places this
                    // outerPoints vertex on the inner-radius circle.
                    double ray = 0;
                    double realRay = (innerRay + ray * (outerRay-innerRay)) * proportionalMultiplicateur;
                    double x = center.X + Math.Cos(angle) * realRay;
                    double y = center.Y - Math.Sin(angle) * realRay;
                    outerPoints.Add(new Point2DF((float)x, (float)y));

                    // Two vertices at the same angle, at the previous and the current slot's
                    // radius, draw a radial step, e.g. 0.2 to 0.6 at scale 8 jumps from 232 to 296
                    // px.
                    ray = previousSlotPercent;
                    realRay = (innerRay + ray * (outerRay-innerRay)) * proportionalMultiplicateur;
                    x = center.X + Math.Cos(angle) * realRay;
                    y = center.Y - Math.Sin(angle) * realRay;
                    var point  = new Point2DF((float)x, (float)y);
                    innerPoints.Add(point);

                    ray = currentSlotPercent;
                    realRay = (innerRay + ray * (outerRay-innerRay)) * proportionalMultiplicateur;
                    x = center.X + Math.Cos(angle) * realRay;
                    y = center.Y - Math.Sin(angle) * realRay;
                    point = new Point2DF((float)x, (float)y);
                    innerPoints.Add(point);
                    
                }


                // Repeating the first point brings each polyline back to its start.
                outerPoints.Add(outerPoints[0]);
                innerPoints.Add(innerPoints[0]);

                if (FilledPolygons == true)
                {
                    // Reversing outerPoints before adding innerPoints makes one boundary that goes
                    // round one way and comes back the other.
                    List<Point2DF> allPoints = new List<Point2DF>();
                    allPoints.AddRange(outerPoints);
                    allPoints.Reverse();
                    allPoints.AddRange(innerPoints);
                    graphics.FillPolygon(allPoints.ToArray(), GenColor.FromArgb(100, 255, 255, 255), GenGraphics.FillType.Nonzero);
                }

                graphics.DrawLines(outerPoints.ToArray(), GenColor.Red, 1.0f, false);
                graphics.DrawLines(innerPoints.ToArray(), GenColor.Blue, 1.0f, false);


            }


            // Text rows start 10 px from the top and are 16 px apart; the maxima rows come first,
            // then the 110° rows.
            int y2 = 10;

            foreach (float period in _SwellPolar.Periods)
            {
                Angle angleOfMax;
                float percentOfMax = _SwellPolar.Polars[period].GetMaximumPercentage(out angleOfMax);

                // For example, period 12 with 0.63 at 95 prints "12s : 63% 95°".
                string text = string.Format("{0:00}s : {1:00}% {2:00}°", period, percentOfMax * 100.0f, angleOfMax.Degree180);

                graphics.DrawText(text, "Arial", 12, GenColor.Black, new Point2DF(10, y2), false, GenStringAlignment.Near, GenStringAlignment.Near);

                y2 += 16;
            }

            foreach (float period in _SwellPolar.Periods)
            {
                // A height of 1 lets the applied Height read directly as a fraction, e.g. 0.45
                // prints "45%".
                SwellDefinition sd = new SwellDefinition(1.0f, period, Angle.FromDeg(110));
                sd = _SwellPolar.Apply(sd);
                string text = string.Format("WNW {0:00}s : {1:00}% ", period, sd.Height * 100.0f);

                graphics.DrawText(text, "Arial", 12, GenColor.Black, new Point2DF(10, y2), false, GenStringAlignment.Near, GenStringAlignment.Near);

                y2 += 16;
            }
        }

        /// <summary>
        /// Same sector fill as SwellPolarLayer.DrawSingleSlot: 4° steps clamped to angleEnd,
        /// opacity truncated to tenths, percentage label at the sector's middle.
        /// </summary>
        public void DrawSingleSlot(GenGraphics graphics,
            double percentValue, Point2DF centerPixel, float innerRay, float outerRay,
            double angleStart, double angleEnd)
        {
            double originalAngleStart = angleStart;
            if (angleEnd < angleStart)
            {
                angleEnd += 360;
            }

            List<Point2DF> innerPixels = new List<Point2DF>();
            List<Point2DF> outerPixels = new List<Point2DF>();

            while (true)
            {
                double rad = FastMath.DegToRad(90.0 - angleStart);

                float x1 = (float)((double)innerRay * Math.Cos(rad) + centerPixel.X);
                float y1 = (float)((-(double)innerRay) * Math.Sin(rad) + (double)centerPixel.Y);
                innerPixels.Add(new Point2DF(x1, y1));

                float x2 = (float)((double)outerRay * Math.Cos(rad) + centerPixel.X);
                float y2 = (float)((-(double)outerRay) * Math.Sin(rad) + (double)centerPixel.Y);
                outerPixels.Insert(0, new Point2DF(x2, y2));

                if (angleStart == angleEnd)
                {
                    break;
                }
                angleStart += 4.0;
                if (angleStart > angleEnd)
                {
                    angleStart = angleEnd;
                }
            }
            List<Point2DF> all = new List<Point2DF>(innerPixels);
            all.AddRange(outerPixels);

            double forAlpha = percentValue;
            if (forAlpha > 1)
                forAlpha = 1;

            forAlpha = ((int)(forAlpha * 10.0)) / 10.0f;

            byte alpha = (byte)(255 * forAlpha);

            graphics.FillPolygon(all.ToArray(), GenColor.FromArgb(alpha, GenColor.White), GenGraphics.FillType.Nonzero);


            double angleCenter = FastMath.DegToRad(90.0 - (originalAngleStart + angleEnd) / 2.0);
            float textPixelRay = (innerRay + outerRay) / 2.0f;

            float centerX2 = (float)((double)textPixelRay * Math.Cos(angleCenter) + centerPixel.X);
            float centerY2 = (float)((double)(-textPixelRay) * Math.Sin(angleCenter) + (double)centerPixel.Y);
            Point2DF textCenter = new Point2DF(centerX2, centerY2);

            string str = ((int)(percentValue * 100.0)).ToString();

            graphics.DrawText(str, "Arial", 8, GenColor.Black, textCenter, true, GenStringAlignment.Center, GenStringAlignment.Center);
        }
    }
}
