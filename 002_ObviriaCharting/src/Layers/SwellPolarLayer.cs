/*
 * Draws a swell polar around its surf spot straight onto graphics: one ring per period, split into
 * direction slots. Each slot's opacity and printed number come from that period's
 * inside-swell-height percentage. The constructor resolves the DALs from the static container and
 * names the group after the spot and the model. ObsoletDraw walks periods and directions and hands
 * each slot to DrawSingleSlot, which builds the annular sector polygon; each later period's ring
 * sits 25 px outside the previous one.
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
    public class SwellPolarLayer : GeoLayer, IGeoLayerObsoletDrawing
    {
        SwellPolar _SwellPolar;
        ISurfSpotDAL _SurfSpotDAL;
        IDataModelDAL _DataModelDAL;
        ISurfSpotStatDAL _SurfSpotStatDAL;

        public SwellPolarLayer(SwellPolar swellPolar)
        {
            _SwellPolar = swellPolar;
            _SurfSpotDAL = MelnerioNinject.Get<ISurfSpotDAL>();
            _DataModelDAL = MelnerioNinject.Get<IDataModelDAL>();
            _SurfSpotStatDAL = MelnerioNinject.Get<ISurfSpotStatDAL>();
            string spotName = _SurfSpotDAL.Get(_SwellPolar.SurfSpotFID).SpotName;

            DataModel dataModel = _DataModelDAL.Get(_SwellPolar.DataModelFID);
            // When the model is not found the group reads, e.g., "SwellPolar <spot> / (Unknown)".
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

            // Scale is 350 over the larger canvas side, floored at 1, e.g. a 1000 px canvas gives
            // 0.35, raised to 1, while a 200 px canvas gives 1.75 and radii of 437.5 and 481.25.
            float multiplicator = 350.0f / (float)Math.Max(canvas.CanvasSize.Width, canvas.CanvasSize.Height);
            if (multiplicator < 1.0f)
            {
                multiplicator = 1.0f;
            }

            float innerRay = 250.0f*multiplicator;
            float outerRay = 275.0f*multiplicator;

            SurfSpot spot = _SurfSpotDAL.Get(_SwellPolar.SurfSpotFID);
            Point2DF center = canvas.PosToPixel(spot.Position);
             
            foreach( float period in _SwellPolar.Periods)
            {
                SwellPolarSinglePeriod singlePeriod = _SwellPolar.Polars[period];
                // The slot width in degrees also sets how many slots are read per period.
                double directionResolution = singlePeriod.DirectionResolution.Degree180Arrondi2Decimals;

                int i = 0;
                // The slot count is ceil(360 / resolution), e.g. 22.5° gives 16 slots, so the
                // percentage array needs at least that many entries.
                for (double direction = 0.0;
                    direction < 360.0;
                    direction += directionResolution)
                {
                    double percentValue = singlePeriod.InsideSwellHeightPercentages[i++];

                    // Every slot is turned by half a turn, e.g. slot 0 at 22.5° resolution spans
                    // 180° to 202.5°.
                    double angleStart = direction + 180.0;
                    double angleEnd = angleStart + directionResolution;

                    DrawSingleSlot(graphics, percentValue, center, innerRay, outerRay, angleStart, angleEnd);
                }
                // The next period's ring starts at this ring's outer edge and is 25 px wide.
                innerRay = outerRay;
                outerRay = innerRay +25.0f;
            }
          
        }

        /// <summary>
        /// Fills the annular sector between angleStart and angleEnd, in degrees clockwise from the
        /// top, with white at an opacity set by percentValue, then prints the truncated percentage
        /// at the sector's middle.
        /// </summary>
        public void DrawSingleSlot(GenGraphics graphics,
            double percentValue, Point2DF centerPixel, float innerRay, float outerRay,
            double angleStart, double angleEnd)
        {
            double originalAngleStart = angleStart;
            // A slot that crosses 360 is unwrapped, e.g. 350→10 becomes 350→370.
            if (angleEnd < angleStart)
            {
                angleEnd += 360;
            }

            List<Point2DF> innerPixels = new List<Point2DF>();
            List<Point2DF> outerPixels = new List<Point2DF>();

            while (true)
            {
                // 90 minus the compass angle, with y negated below, puts 0° at the top and 90° to
                // the right.
                double rad = FastMath.DegToRad(90.0 - angleStart);

                float x1 = (float)((double)innerRay * Math.Cos(rad) + centerPixel.X);
                float y1 = (float)((-(double)innerRay) * Math.Sin(rad) + (double)centerPixel.Y);
                innerPixels.Add(new Point2DF(x1, y1));

                float x2 = (float)((double)outerRay * Math.Cos(rad) + centerPixel.X);
                float y2 = (float)((-(double)outerRay) * Math.Sin(rad) + (double)centerPixel.Y);
                // Outer points are put at the front so that, after the inner list, they run back
                // in reverse and close the outline.
                outerPixels.Insert(0, new Point2DF(x2, y2));

                if (angleStart == angleEnd)
                {
                    break;
                }
                // Steps are 4°, with the last step clamped to angleEnd so the edge is hit exactly,
                // e.g. 180, 184 … 200, 202.5.
                angleStart += 4.0;
                if (angleStart > angleEnd)
                {
                    angleStart = angleEnd;
                }
            }
            List<Point2DF> all = new List<Point2DF>(innerPixels);
            all.AddRange(outerPixels);

            // Opacity is clamped to 1 and truncated to tenths, e.g. 0.47 becomes 0.4 and then
            // alpha 102.
            double forAlpha = percentValue;
            if (forAlpha > 1)
                forAlpha = 1;

            forAlpha = ((int)(forAlpha * 10.0)) / 10.0f;

            byte alpha = (byte)(255 * forAlpha);

            graphics.FillPolygon(all.ToArray(), GenColor.FromArgb(alpha, GenColor.White), GenGraphics.FillType.Nonzero);


            // originalAngleStart is needed because angleStart has been advanced to angleEnd by the
            // loop.
            double angleCenter = FastMath.DegToRad(90.0 - (originalAngleStart + angleEnd) / 2.0);
            float textPixelRay = (innerRay + outerRay) / 2.0f;

            float centerX2 = (float)((double)textPixelRay * Math.Cos(angleCenter) + centerPixel.X);
            float centerY2 = (float)((double)(-textPixelRay) * Math.Sin(angleCenter) + (double)centerPixel.Y);
            Point2DF textCenter = new Point2DF(centerX2, centerY2);

            // The label truncates, e.g. 0.478 gives "47".
            string str = ((int)(percentValue * 100.0)).ToString();

            graphics.DrawText(str, "Arial", 8, GenColor.Black, textCenter, true, GenStringAlignment.Center, GenStringAlignment.Center);
        }
    }
}
