/*
 * Assembles the surf chart. It picks layers from its flags and options, shares one
 * SurfoLayerGraphics context among them, and renders them under a scale transform. Layout works in
 * a logical space 300 units high: the constructor divides the client rectangle by the scale ratio,
 * and the transform multiplies it back. Draw renders the chart, and DrawLegend renders the legend
 * variant with its own set of layers.
 */
using System.Collections.Generic;
using GenDrawing;
using ReefExplorer;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.WidgetImageFactory {

    public class SurfImageMaker {
        private SurfProjection _Projection;
        public SurfSpotData SurfSpotData { get; private set; }
        /// <summary>
        /// Each flag enables one layer group, and all of them default to true.
        /// </summary>
        public bool LayerBackground { get; set; } = true;
        public bool LayerClouds { get; set; } = true;
        public bool LayerWind { get; set; } = true;
        public bool LayerSun { get; set; } = true;
        public bool LayerSwell { get; set; } = true;
        public bool LayerTemperatures { get; set; } = true;
        public bool LayerBaselines { get; set; } = true;
        public bool LayerDaysAndStars { get; set; } = true;
        public SurfometerOptions Options { get; private set; }
        private float _ScaleRatio;
        public float ScaleRatio {
            get { return _ScaleRatio; }
        }

        private float _ZoomX;
        private float _LeftDeadBandWidth;

        public SurfImageMaker(
            SurfSpotData surfSpotData,
            Rectangle2D clientRectangle, SuperDate day, HourMinMax hours,
            SurfometerOptions options,
            float zoomX,
            float leftDeadBandWidth) {

            SurfSpotData = surfSpotData;
            Options = options;
            _ZoomX = zoomX;

            // A 600-pixel-high target gives ratio 2, so a 1000x600 rectangle becomes a 501x301
            // logical one after truncation and the +1 on each side.
            _ScaleRatio = clientRectangle.Height / 300.0f;
            // The dead band is also converted to logical units, because SurfoLayer turns it into a
            // time span through the same projection.
            _LeftDeadBandWidth = leftDeadBandWidth / _ScaleRatio;

            Rectangle2DF rect2 = new Rectangle2DF(clientRectangle.X / _ScaleRatio, clientRectangle.Y / _ScaleRatio, clientRectangle.Width / ScaleRatio, clientRectangle.Height / ScaleRatio);
            var rect = new Rectangle2D((int)rect2.X, (int)rect2.Y, (int)rect2.Width + 1, (int)rect2.Height + 1);
            _Projection = new SurfProjection(rect, day, hours);
            // The header reserves 70 units when the date-and-stars row is shown, otherwise 30. The
            // footer reserves 10 for the white hours bar that LayerTimeBaseline draws.
            if (options.DisplayDateAndStarsInBitmap)
                this._Projection.HeaderHeight = 70;
            else
                this._Projection.HeaderHeight = 30;

            this._Projection.FooterHeight = options.GetChecked(SurfometerOptions.FIXED_WHITE_HOURS_BAR) ? 10 : 0;
        }

        /// <summary>
        /// The wind bar sits at 0, or 40 down when the date-and-stars row is shown. The graph
        /// starts 30 below it, matching the bar height passed to the sun, wind and legend text
        /// layers.
        /// </summary>
        private int WindBarTop {
            get {
                int previousTop = 0;
                if (Options.DisplayDateAndStarsInBitmap)
                    previousTop += 40;
                return previousTop;
            }
        }

        private int GraphTop {
            get {
                return this.WindBarTop + 30;
            }
        }

        /// <summary>
        /// Add order is draw order, so later layers cover earlier ones. Swell is left out of the
        /// legend, while the legend text and wave height values go only into it.
        /// </summary>
        private List<SurfoLayer> BuildLayersList(
            WeatherItemFlow weather,
            SurfoLayerGraphics surfoCanvas) {

            // Null when the spot data or the spot is missing, which disables the wind arrows.
            Angle? offshoreWindHeading = SurfSpotData?.SurfSpot?.OffshoreWindHeading;

            Swell mixedSwell = SurfSpotData?.MixedSwellFiltered;
            Swell swellRaw = SurfSpotData?.MixedSwellRaw;

            List<SurfoLayer> layers = new List<SurfoLayer>();

            if (this.LayerBackground) {
                LayerBackground layer = new LayerBackground(surfoCanvas);
                layers.Add(layer);
            }

            if (LayerSun) {
                Obviria.WidgetImageFactoryDNS.LayerSun layer = new Obviria.WidgetImageFactoryDNS.LayerSun(SurfSpotData, WindBarTop, 30, surfoCanvas);
                layers.Add(layer);
                if (surfoCanvas.Options.Has(SurfometerOptions.NIGHT)) {
                    Obviria.WidgetImageFactoryDNS.LayerNight layerNight = new Obviria.WidgetImageFactoryDNS.LayerNight(SurfSpotData, surfoCanvas);
                    layers.Add(layerNight);
                }
            }

            if (this.LayerClouds) {
                LayerClouds layer = new LayerClouds( weather, surfoCanvas);
                layers.Add(layer);
            }

            if (this.LayerWind) {
                LayerWind layer = new LayerWind(surfoCanvas, weather, WindBarTop, 30, offshoreWindHeading);
                layers.Add(layer);
            }

            if (this.LayerSwell && surfoCanvas.IsLegend == false) {
                SwellList swells = null;
                if (SurfSpotData?.Swells != null)
                    swells = new SwellList(SurfSpotData?.Swells);
                LayerSwell layer = new LayerSwell(surfoCanvas, mixedSwell, swellRaw, swells);
                layers.Add(layer);
            }

            if (surfoCanvas.IsLegend) {
                LayerTextLegend layer = new LayerTextLegend(mixedSwell, WindBarTop, 30, surfoCanvas);
                layers.Add(layer);
            }

            if (LayerTemperatures) {
                LayerTemperature layer = new LayerTemperature(surfoCanvas, weather, GraphTop);
                layers.Add(layer);
            }

            if (LayerBaselines) {
                LayerWaveHeightGridLines layer0 = new LayerWaveHeightGridLines(surfoCanvas);
                layers.Add(layer0);
                LayerTimeBaseline layer1 = new LayerTimeBaseline(surfoCanvas);
                layers.Add(layer1);
            }

            if (surfoCanvas.IsLegend) {
                LayerWaveHeightLegendValues layerx = new LayerWaveHeightLegendValues(surfoCanvas, mixedSwell);
                layers.Add(layerx);
            }

            if (Options.DisplayDateAndStarsInBitmap && LayerDaysAndStars) {
                LayerStars layer = new LayerStars(surfoCanvas, 20, 20, SurfSpotData);
                layers.Add(layer);
            }

            // Zoom and dead band are copied in after construction. They must be set before
            // rendering, because layers read them while drawing.
            foreach (SurfoLayer layer in layers) {
                layer.ZoomX = _ZoomX;
                layer.LeftDeadBandWidth = _LeftDeadBandWidth;
            }

            return layers;
        }

        /// <summary>
        /// Every background is drawn before any foreground, so no layer's DrawBackground can cover
        /// another layer's Draw.
        /// </summary>
        private void RenderLayers(List<SurfoLayer> layers) {
            foreach (SurfoLayer layer in layers)
                layer.DrawBackground();

            foreach (SurfoLayer layer in layers)
                layer.Draw();
        }

        public void Draw(GenGraphics genGraphics) {
            WeatherItemFlow weather = SurfSpotData?.MixedWeather;

            SurfoLayerGraphics surfoCanvas = new SurfoLayerGraphics(Options);
            surfoCanvas.GenGraphics = genGraphics;
            surfoCanvas.SurfProjection = this._Projection;
            surfoCanvas.IsLegend = false;

            List<SurfoLayer> layers = BuildLayersList(weather, surfoCanvas);

            // A zero ratio skips the transform; push and pop stay paired either way.
            if (_ScaleRatio != 0) {
                genGraphics.PushTransformTranslateScale(Point2D.Empty, _ScaleRatio);
            }
            RenderLayers(layers);

            if (_ScaleRatio != 0)
                genGraphics.PopTransform();
        }

        public void DrawLegend(GenGraphics genGraphics) {
            // The legend takes GetWeather(1) instead of MixedWeather.
            WeatherItemFlow weather = SurfSpotData?.GetWeather(1);

            SurfoLayerGraphics surfoCanvas = new SurfoLayerGraphics(Options);
            surfoCanvas.GenGraphics = genGraphics;
            surfoCanvas.SurfProjection = this._Projection;
            surfoCanvas.IsLegend = true;
            // This stays false on the instance, so a later Draw on the same maker also omits the
            // sun and night layers.
            LayerSun = false;

            List<SurfoLayer> layers = BuildLayersList(weather, surfoCanvas);

            if (_ScaleRatio != 0) {
                genGraphics.PushTransformTranslateScale(Point2D.Empty, _ScaleRatio);
            }

            RenderLayers(layers);

            if (_ScaleRatio != 0)
                genGraphics.PopTransform();
        }
    }
}
