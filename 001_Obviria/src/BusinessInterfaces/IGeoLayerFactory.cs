/*
 * Declares the builders of GeoLayer objects, one method per layer kind. Each returns a single
 * layer, except CreateSwellAnalysisLayers, which returns an array.
 */
using Obviria.CoreGeo;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface IGeoLayerFactory
    {
        /// <summary>
        /// Both flags default to true, so a call that passes only a ChartSource gets
        /// doAllInOneFrame and clipSea both on.
        /// </summary>
        GeoLayer CreateChartLayer(ChartSource chartSource, bool doAllInOneFrame = true, bool clipSea = true);
        GeoLayer CreateCursorLayer();
        GeoLayer CreateMetarStationLayer();
        GeoLayer CreateSurfSpotLayer(bool showModelPoints, DataModel showPolarForOnlyDataModel);
        GeoLayer CreateSurfSpotFromBeyondLayer();
        GeoLayer CreateSurfZoneLayer();
        GeoLayer CreateTideStationLayer();
        GeoLayer CreateBathyLayer();
        GeoLayer CreateCoastalReliefLayer();
        GeoLayer CreateGebcoLayer();
        GeoLayer CreateMiscLayer();
        /// <summary>
        /// The level comes from SwanZoneLevel, where NotDefined is -1 and Km001 starts at 0.
        /// </summary>
        GeoLayer CreateSwanZoneLayer(SwanZoneLevel swanZoneLevel);
        GeoLayer[] CreateSwellAnalysisLayers(SwellAnalysis swellAnalysis360, bool displaySwellHeightAsText);
        /// <summary>
        /// Unlike the textual variant, this one also takes a float minAltitude.
        /// </summary>
        GeoLayer CreateSwellAnalysisSurfacicBottomLayer(SwellAnalysis swellAnalysis360, float minAltitude);
        GeoLayer CreateSwellAnalysisTextualBottomLayer(SwellAnalysis swellAnalysis360);
        GeoLayer CreateSwellPolarLayer(SwellPolar swellPolar);
        GeoLayer CreateSwellPolarLayer2021(SwellPolar swellPolar);
        GeoLayer CreateDataModelGridLayer(DataModel dataModel);
        GeoLayer CreateSurfSpotWithWaveHeightGeoLayer();
    }
}
