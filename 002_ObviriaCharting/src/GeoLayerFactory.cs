/*
 * Builds each kind of map layer the charting view shows. Layers with dependencies are resolved
 * from the Ninject kernel given to the constructor or from the static MelnerioNinject container;
 * the rest are constructed directly. Several methods set visibility, names or priority before
 * returning. The swell-analysis and model-grid builders turn analysis matrices and model
 * projections into nested or generic layers, and return null when there is nothing to build.
 */
using GenDrawing;
using Ninject;
using System.Collections.Generic;
using System.Linq;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Charting.Layers;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.CoreGeo.Shapes;
using Obviria.CoreUnits;
using Obviria.GenDrawing;

namespace Obviria.Charting
{
    class GeoLayerFactory : IGeoLayerFactory
    {
        /// <summary>
        /// Container that resolves the chart, METAR station and tide station layers with their
        /// dependencies.
        /// </summary>
        IKernel _Kernel;

        public GeoLayerFactory(IKernel kernel)
        {
            _Kernel = kernel;
        }

        public GeoLayer CreateChartLayer(ChartSource chartSource, bool doAllInOneFrame, bool clipSea)
        {
            // Resolved from the kernel and then configured; source, framing and sea clipping must
            // be set before the layer is used.
            var chartLayer = _Kernel.Get<ChartLayer2>();
            chartLayer.Visible = true;
            chartLayer.Source = chartSource;
            chartLayer.DoAllInOneFrame = doAllInOneFrame;
            chartLayer.ClipSea = clipSea;

            return chartLayer;
        }

        public GeoLayer CreateSwellPolarLayer(SwellPolar swellPolar)
        {
            return new SwellPolarLayer(swellPolar);
        }

        public GeoLayer CreateSwellPolarLayer2021(SwellPolar swellPolar)
        {
            return new SwellPolarLayer2021(swellPolar);
        }

        public GeoLayer CreateCursorLayer()
        {
            // Visible from creation. Layers returned without setting Visible keep whatever their
            // constructors give.
            return new CursorLayer() { Visible = true };
        }

        public GeoLayer CreateMetarStationLayer()
        {
            return _Kernel.Get<MetarStationLayer>();
        }

        public GeoLayer CreateSurfSpotLayer(bool showModelPoints, DataModel showPolarForOnlyDataModel)
        {
            return new SurfSpotLayer(showModelPoints, showPolarForOnlyDataModel);
        }

        public GeoLayer CreateSurfSpotFromBeyondLayer()
        {
            return new SurfSpotFromBeyondLayer();
        }

        public GeoLayer CreateSurfSpotWithWaveHeightGeoLayer()
        {
            return new SurfSpotWithWaveHeightGeoLayer();
        }

        public GeoLayer CreateSurfZoneLayer()
        {
            return new SurfZoneLayer();
        }

        public GeoLayer CreateTideStationLayer()
        {
            return _Kernel.Get<TideStationLayer>();
        }

        public GeoLayer CreateBathyLayer()
        {
            // Resolved through the static container rather than the injected kernel, so
            // BathyLayer's injected generator comes from that container's bindings.
            return MelnerioNinject.Get<BathyLayer>();
        }

        public GeoLayer CreateCoastalReliefLayer()
        {
            return MelnerioNinject.Get<CoastalReliefLayer>();
        }

        public GeoLayer CreateGebcoLayer()
        {
            return new GebcoLayer();
        }

        public GeoLayer CreateMiscLayer()
        {
            return new MiscLayer() { Visible = true };
        }

        public GeoLayer CreateSwanZoneLayer(SwanZoneLevel swanZoneLevel)
        {
            return new SwanZoneGeoLayer(swanZoneLevel);
        }

        public GeoLayer[] CreateSwellAnalysisLayers(SwellAnalysis swellAnalysis, bool displaySwellHeightAsText)
        {
            var toReturn = new List<GeoLayer>();

            // Bottom
            var bottomLayer = new NestedBottomGeoLayer(swellAnalysis.OrderedBottomMatrices, swellAnalysis.Name + "//" + "Bottom");
            bottomLayer.Visible = true;
            toReturn.Add(bottomLayer);

            // Points 360 et numériques
            var swellAnalysis360GeoLayer = new SwellAnalysis360GeoLayer(swellAnalysis);
            swellAnalysis360GeoLayer.Visible = true;
            swellAnalysis360GeoLayer.ShowSwellHeightAsText = displaySwellHeightAsText;
            toReturn.Add(swellAnalysis360GeoLayer);

            return toReturn.ToArray();
        }

        public GeoLayer CreateSwellAnalysisSurfacicBottomLayer(SwellAnalysis swellAnalysis, float minAltitude)
        {
            // Built from the same ordered bottom matrices as the bottom layer of
            // CreateSwellAnalysisLayers, but named with a backslash and Bottom2.
            var bottomLayer = new NestedBottomGeoLayer(swellAnalysis.OrderedBottomMatrices, swellAnalysis.Name + "\\" + "Bottom2");
            bottomLayer.Visible = true;

            return bottomLayer;
        }

        public GeoLayer CreateSwellAnalysisTextualBottomLayer(SwellAnalysis swellAnalysis)
        {
            GenericGeoLayer texteLayer = null;

            // Returns null when there is no analysis or it has no bottom matrices.
            if (swellAnalysis != null && swellAnalysis.BottomMatrices.Count > 0)
            {
                var shapes = new List<IShape>();

                // Levels are sorted by descending integer value, so values 0, 1 and 2 come out as
                // 2, 1, 0.
                var levels = swellAnalysis.BottomMatrices.Keys.OrderBy(level => -(int)level).ToList();

                var last = swellAnalysis.BottomMatrices[levels[0]].MinMax;

                for (int i = 0; i < levels.Count; i++)
                {
                    var shape = new DataMatrixPointCloudShape(swellAnalysis.BottomMatrices[levels[i]], GenColor.FromArgb((byte)120, GenColor.White));
                    // Each level's point cloud gets the next level's bounding box as its clip
                    // zone, and the last level stays unclipped. With levels 2, 1, 0, level 2 is
                    // clipped by level 1's box and level 1 by level 0's.
                    if (i < levels.Count - 1)
                    {
                        var bbox = swellAnalysis.BottomMatrices[levels[i + 1]].BoundingBox;
                        shape.SetZoneToClip(bbox);
                    }
                    shapes.Add(shape);
                }

                texteLayer = new GenericGeoLayer(shapes, swellAnalysis.Name + "//" + "BOTTOM TEXT") { Visible = true };
            }

            return texteLayer;
        }

        public GeoLayer CreateDataModelGridLayer(DataModel dataModel)
        {
            try
            {
                // Also returns the model's grid dimensions in nX and nY; a null projection means
                // no layer.
                var projection = dataModel.GetAffineProjection(out int nX, out int nY);
                if (projection == null)
                    return null;
                // The grid shape needs only the projection and the nX by nY size; the data array
                // holds a single value.
                var layer = new GenericGeoLayer(new DataMatrixJustGridShape(
                    new DataMatrix(projection,
                        new float[1], new Size2D(nX, nY), System.DateTime.MinValue, DataTypeAlternatives.Unknown), GenColor.FromArgb((byte)100, GenColor.White))
                { DrawAxisValues = true }, "ModelGrids//" + dataModel.ModelName);
                layer.Priority = ChartLayerPriority.LowChartPriority;
                return layer;

            }
            catch
            {
                // Any failure while reading the projection or building the layer yields null
                // instead of an exception.
                return null;
            }
        }
    }
}
