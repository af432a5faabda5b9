/*
 * Turns the spots of ISurfSpotDAL into shapes, with named sublayers gating parts of the output.
 * Every spot inside the canvas bounding box gets an orange pin. Closer scales add a name label,
 * offshore wind and coast heading arrows, and a swell polar built from ISwellPolarDAL with the
 * swell period selected in SuperSelection. DAL changes, and selection changes while POLAR is
 * shown, mark the layer dirty so GetShapes runs again. DrawLegendTopLeft lists the wave data
 * models in their colours before the base legend.
 */
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.CoreGeo.DNS;
using Obviria.DAL;
using Obviria.GenDrawing;
using GenDrawing;
using System.Collections.Generic;
using Obviria.CoreGeo.Shapes;
using ReefExplorer;
using System;

namespace Obviria.Charting.Layers
{
    /// <summary>
    /// couche de surf spots
    /// </summary>
    internal class SurfSpotLayer : GeoLayer
    {
        List<SurfSpot> _Spots;
        SuperSelection _SuperSelection;
        private ISwellPolarDAL _SwellPolarDAL;
        ISurfSpotDAL _SurfSpotDAL;
        IDataModelDAL _DataModelDAL;

        /// <summary>
        /// When set, polars come only from this model's info for the spot; when null, GetPolarCurve
        /// tries GWES.
        /// </summary>
        private readonly DataModel _ShowPolarForOnlyDataModel;
        private readonly string MODEL_POINTS = "MODEL_POINTS";
        private readonly string OLD_SPOTS = "OLD_SPOTS";
        private readonly string OFFSHORE_WIND = "OFFSHORE_WIND";
        private readonly string POLAR = "POLAR";

        public SurfSpotLayer(bool showModelPoints, DataModel showPolarForOnlyDataModel)
        {
            _SwellPolarDAL = MelnerioNinject.Get<ISwellPolarDAL>();
            _SurfSpotDAL = MelnerioNinject.Get<ISurfSpotDAL>();
            _SuperSelection = MelnerioNinject.Get<SuperSelection>();
            _DataModelDAL = MelnerioNinject.Get<IDataModelDAL>();
            _SuperSelection.Changed += SuperSelection_Changed;
            _Spots = _SurfSpotDAL.All;
            Group = "SurfSpot";
            _SurfSpotDAL.Changed += OnSurfSpotDALChanged;
            this._ShowPolarForOnlyDataModel = showPolarForOnlyDataModel;
            // MODEL_POINTS starts hidden when SpotDirectoryName is null or empty; the other
            // sublayers start shown.
            this.AddSubLayer(MODEL_POINTS, string.IsNullOrEmpty(_SurfSpotDAL.SpotDirectoryName)? GeoSubLayers.State.HIDDEN : GeoSubLayers.State.SHOW);
            this.AddSubLayer(OLD_SPOTS, GeoSubLayers.State.SHOW);
            this.AddSubLayer(OFFSHORE_WIND, GeoSubLayers.State.SHOW);
            this.AddSubLayer(POLAR, GeoSubLayers.State.SHOW);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Detaches the handler so SuperSelection stops calling into the disposed layer.
            _SuperSelection.Changed -= SuperSelection_Changed;
        }

        void SuperSelection_Changed()
        {
            // Only polars depend on the selected swell, so selection changes are ignored while
            // POLAR is hidden.
            if (IsSublayerShown(POLAR))
            {
                OnDirty();
            }
        }

        public override ChartLayerPriority Priority
        {
            get
            {
                return ChartLayerPriority.MIDLEARTH;
            }
        }

        private void OnSurfSpotDALChanged()
        {
            OnDirty();
        }

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            List<IShape> result = new List<IShape>();
            List<SurfSpot> surfSpots = new List<SurfSpot>();
            surfSpots.AddRange(_Spots);

            Rectangle2DF imageRect = new Rectangle2DF(0, 0, canvas.CanvasSize.Width, canvas.CanvasSize.Height);
            BoundingBox bb = canvas.BoundingBox;
            if (surfSpots != null)
            {
                foreach (var mp in surfSpots)
                {
                    // A spot is old when MigrationSurfSpotFID > 0. Old spots are drawn only while
                    // OLD_SPOTS is shown; other spots are always drawn.
                    bool isOldSpot = ( mp.MigrationSurfSpotFID > 0);
                    bool drawOldSpot = (!isOldSpot) || this.IsSublayerShown(OLD_SPOTS);

                    if (drawOldSpot)
                    {
                        if (bb.Contains(mp.Position))
                        {
                            int pinSize = 4;
                            PointShape point = new PointShape(mp.Position);
                            point.SizePixel = pinSize;
                            point.Color = GenColor.Orange;
                            point.BusinessObject = mp;
                            result.Add(point);
                            // Labels appear at scales up to DETAIL_LEVEL_5_50km, and old spots get
                            // an "(OLD)" suffix.
                            if (canvas.GeoCanvasScale <= DetailLevel.DETAIL_LEVEL_5_50km)
                            {
                                string text = mp.SpotName;
                                if (isOldSpot)
                                {
                                    text += " (OLD)";
                                }
                                TextShape txtSurfSpot = new TextShape(mp.Position, text);
                                txtSurfSpot.HorizontalAlignment = GenStringAlignment.CENTER;
                                txtSurfSpot.VerticalAlignment = GenStringAlignment.NEAR;
                                txtSurfSpot.Color = GenColor.White;
                                result.Add(txtSurfSpot);
                            }
                            // Each decoration sits in its own try, so a failure drops only that
                            // decoration; the pin and label already added stay.
                            try
                            {
                                if (IsSublayerShown(OFFSHORE_WIND) && canvas.GeoCanvasScale <= DetailLevel.DETAIL_LEVEL_3_10km)
                                {
                                    if (!mp.OffshoreWindHeading.IsEmpty)
                                    {
                                        Angle dir = mp.OffshoreWindHeading;
                                        // The arrow is 50 pixels' worth of PixelSize capped at
                                        // 10000 m: PixelSize 100 gives 5000 m, PixelSize 300 gives
                                        // 10000.
                                        double lengthMeters = Math.Min(10000, canvas.PixelSize * 50);
                                        LatLon posEnd = mp.Position.EstimatePosition(dir.Degree, lengthMeters);
                                        // SegmentShape
                                        SegmentShape shape = new SegmentShape(new LatLonSegment(mp.Position, posEnd));
                                        shape.Color = GenColor.White;
                                        shape.Arrow = true;
                                        shape.Dash = true;
                                        result.Add(shape);
                                    }

                                    // The coast heading is drawn as a red solid arrow, against the
                                    // white dashed offshore wind arrow.
                                    if (!mp.GlobalCoastHeading.IsEmpty)
                                    {
                                        Angle dir = mp.GlobalCoastHeading;
                                        double lengthMeters = Math.Min(10000, canvas.PixelSize * 50);
                                        LatLon posEnd = mp.Position.EstimatePosition(dir.Degree, lengthMeters);
                                        // SegmentShape
                                        SegmentShape shape = new SegmentShape(new LatLonSegment(mp.Position, posEnd));
                                        shape.Color = GenColor.Red;
                                        shape.Arrow = true;
                                        shape.Dash = false;
                                        result.Add(shape);
                                    }
                                }
                            }
                            catch { }

                            try
                            {
                                if (IsSublayerShown(POLAR) && canvas.GeoCanvasScale <= DetailLevel.DETAIL_LEVEL_7_200km)
                                {

                                    List<float> polar = GetPolarCurve(mp, this._ShowPolarForOnlyDataModel);
                                    if( polar != null )
                                    {
                                        // The size works out to 1000/PixelSize capped at 150:
                                        // PixelSize 20 gives 50 px, PixelSize 5 gives 200, capped
                                        // to 150.
                                        double kmFactor = 100.0 / canvas.PixelSize;
                                        List<Angle> directions = new List<Angle>();
                                        for( int i = 0 ; i < polar.Count ; i++ )
                                        {
                                            // Index i maps to i*10 degrees, matching the 10-degree
                                            // steps sampled in GetPolarCurve. Its 37 values run
                                            // from 0 to 360, so the first and last vertices share
                                            // a direction.
                                            directions.Add(Angle.FromDeg(i*10));
                                        }
                                        PolarShape polarShape = new PolarShape(mp.Position, directions, polar);
                                        float size = 10.0f * (float)kmFactor;
                                        if (size > 150)
                                            size = 150.0f;
                                        polarShape.SizePixel = size;
                                        result.Add(polarShape);
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            return result;
        }

        public override void DrawLegendTopLeft(GenGraphics graphics, ref int yPixel)
        {
            foreach (DataModel dm in this._DataModelDAL.All)
            {
                if (dm.IsWave)
                {
                    GenColor color = dm.Color;
                    // Each wave model name is drawn at the left edge, moving down 8 px per model.
                    // yPixel is passed by ref, so the base legend continues below these names.
                    graphics.DrawText(dm.ModelName, "Arial", 8, color, new Point2DF(0, yPixel), false, GenStringAlignment.NEAR, GenStringAlignment.NEAR);
                    yPixel += 8;
                }
            }
            base.DrawLegendTopLeft(graphics, ref yPixel);
        }

        /// <summary>
        /// Returns one response factor per 10 degrees, or null when no swell polar is found for the
        /// spot.
        /// </summary>
        private List<float> GetPolarCurve(SurfSpot spot, DataModel onlyIfThisDataModel )
        {
            SwellPolar polar = null;
            if (onlyIfThisDataModel != null)
            {
                DataModelInfo info = spot.GetDataModelInfo(onlyIfThisDataModel);
                if (info != null)
                {
                    polar = this._SwellPolarDAL.GetSwellPolar(spot, info.DataModelFID, true);
                }
            }
            else
            {
                {
                   List<DataModel> previmers = _DataModelDAL.GetDataModelsFromProducer("PREVIMER");
                   DataModelInfo info = spot.GetDataModelInfo(previmers);
                }
                //try again with gwes
                if (polar == null)
                {
                    DataModel gwes = _DataModelDAL.Get("GWES");
                    DataModelInfo info = spot.GetDataModelInfo(gwes);
                    if (info != null)
                    {
                        polar = this._SwellPolarDAL.GetSwellPolar(spot, info.DataModelFID, true);
                    }
                }
            }
            if (polar == null)
                return null;
            List<float> responseFactors = new List<float>();
            // Samples 0 to 360 inclusive in 10-degree steps, giving 37 values.
            for (int i = 0; i <= 360; i += 10)
            {
                float defaultHeight = 1;
                // A unit-height swell of the selected period comes from direction i, so the height
                // after Apply is the factor itself. A result of 0.4 puts that vertex at 40% of the
                // polar radius.
                SwellDefinition sdDefault = new SwellDefinition(defaultHeight, this._SuperSelection.SelectedSwellDefinition.Period, ReefExplorer.Angle.FromDeg(i));
                SwellDefinition sd = polar.Apply(sdDefault);
                float coeff = sd.Height;
                responseFactors.Add(coeff);
            }
            return responseFactors;
        }
    }
}
