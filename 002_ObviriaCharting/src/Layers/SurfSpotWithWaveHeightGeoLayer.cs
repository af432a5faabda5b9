/*
 * Draws, for each surf spot in the visible area, the WW3 significant wave height and direction at
 * the date held in ChartingOptions. Swell comes from a block accessor resolved from the static
 * container. A spot with no value becomes a red dot. A spot with a value also gets red segments to
 * each interpolation grid point, labelled with that point's weight. When more than 150 spots are
 * in view, one warning text replaces all per-spot drawing, and any change to the charting options
 * marks the layer dirty.
 */
using GenDrawing;
using Ninject;
using ReefExplorer;
using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.BusinessObjects.Interfaces;
using Obviria.Charting;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.CoreGeo;
using Obviria.CoreUnits;
using Obviria.DAL;

namespace Obviria.Charting.Layers
{
    class SurfSpotWithWaveHeightGeoLayer : GeoLayer
    {
        IBlockDataAccessor _BlockDataAccessor = null;
        ISurfSpotDAL _SurfSpotDAL;

        public SurfSpotWithWaveHeightGeoLayer()
        {
            // Both services come from the static container at construction, so it must be
            // configured before this layer is created.
            _BlockDataAccessor = MelnerioNinject.Get<IBlockDataAccessor>();
            _SurfSpotDAL = MelnerioNinject.Get<ISurfSpotDAL>();
            Threaded = true;
            Group = "Spots With Wave Heights";


            // These two entries are written into ChartingOptions.Instance again each time a layer
            // is constructed.
            ChartingOptions.Instance.Set("Le Truc", true);
            ChartingOptions.Instance.Set("L'autre truc", 18.0f);

            ChartingOptions.Instance.Changed += ChartingOptionsChanged;
        }

        void ChartingOptionsChanged()
        {
            OnDirty();
        }

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            List<IShape> shapes = new List<IShape>();

            // The query is deferred: Count() and the foreach below each enumerate it, filtering
            // _SurfSpotDAL.All again.
            var spots = _SurfSpotDAL.All.Where(spot => canvas.BoundingBox.Contains(spot.Position));
            int n = spots.Count();
            // With 150 spots everything is drawn, and with 151 only the message at the canvas
            // centre is shown.
            if ( n>150)
            {
                TextShape msgShape = new TextShape(canvas.BoundingBox.Center, $"Too much spots to display ({n}), please zoom more.");
                msgShape.Color = GenColor.Red;
                shapes.Add(msgShape);
            }
            else
            {
                DateTime date = ChartingOptions.Instance.Date;
                // The window runs one hour from the option date, e.g. 12:00 to 13:00, but only the
                // sample at exactly the option date is used below.
                DateMinMax dateMinMax = new DateMinMax(date, date.AddHours(1));


                // Only the WW3 model is requested from the accessor.
                List<DataModel> wantedModels = new List<DataModel> { MelnerioNinject.Get<IDataModelDAL>().Get(DataModel.WW3) };

                foreach (SurfSpot spot in spots)
                {
                    if (spot.MigrationSurfSpotFID > 0) // do not draw duplicated spots
                        continue;

                    // A failure on one spot is logged and the loop moves on, so the other spots
                    // are still drawn.
                    try
                    {
                        Dictionary<DataModel, InterpolationInfo> interpolationMatrix;

                        SwellList swellList = _BlockDataAccessor.GetSwell(spot.Position, dateMinMax, wantedModels, spot.GlobalCoastHeading, out interpolationMatrix);
                        // Takes the first swell series and the entry whose Date equals the option
                        // date exactly; a null anywhere in the chain gives null and a red dot,
                        // while an empty list makes First() throw into the catch.
                        float? hs = swellList?.First()?.Where(si => si.Date == date)?.FirstOrDefault()?.Hs;

                        if ( hs == null)
                        {
                            PointShape pointShape = new PointShape(spot.Position);
                            pointShape.Color = GenColor.Red;
                            pointShape.SizePixel = 10.0f;
                            shapes.Add(pointShape);
                        }
                        else
                        {
                            // Direction is read from the first entry of the first series and
                            // turned by 180 before formatting, e.g. 90 becomes 270.
                            float? dir = swellList?.First()?.First()?.Dir;
                            string dirStr = "-";
                            if (dir.HasValue )
                                dirStr = Angle.FromDeg(dir.Value + 180.0).ToText(true);
                            
                            // Height is printed with two decimals, e.g. 1.234 gives "1.23".
                            TextShape textShape = new TextShape(spot.Position, $"{hs:0.00} {dirStr}");
                            textShape.TextHeightPixel = 15;
                            shapes.Add(textShape);

                            // For every model in the interpolation result, each contributing grid
                            // point gets a segment from the spot and a weight label.
                            foreach (DataModel model in interpolationMatrix.Keys)
                            {
                                InterpolationInfo interpolationInfo = interpolationMatrix[model];

                                DataMatrix matrix = interpolationInfo.Matrix;

                                foreach (PointAndCoef pointAndCoef in interpolationInfo)
                                {
                                    LatLon p = matrix.PointToPos(pointAndCoef.MatrixPoint);
                                        
                                    

                                    LatLonSegment segment = new LatLonSegment(spot.Position, p);
                                    SegmentShape segmentShape = new SegmentShape(segment);
                                    segmentShape.Color = GenColor.Red;
                                    segmentShape.Width = 1;
                                    shapes.Add(segmentShape);

                                    // The label sits 5% along the segment from the spot, and the
                                    // weight is truncated to whole percent, e.g. 0.376 gives
                                    // "37%".
                                    TextShape textShape2 = new TextShape(segment.GetPointOnSegment(0.05f), 
                                        $"{(int)(pointAndCoef.Coef*100.0f)}%");
                                    textShape2.Color = GenColor.Red;
                                    shapes.Add(textShape2);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                }
            }

            OnDirty();


            return shapes;
        }

        public override ChartLayerPriority Priority
        {
            get { return ChartLayerPriority.Data; }
        }
    }
}
