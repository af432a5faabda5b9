/*
 * Renders one surfometer panel by stacking drawing layers over a SurfProjection that maps time and
 * swell height to points. The constructor divides the target rectangle by the ratio of its height
 * to 300, so the projection and every layer work in a space 300 units high. Draw and DrawLegend
 * then push a scale by that same ratio before rendering and pop it afterwards. The Layer* switches
 * choose which layers BuildLayersList creates, and RenderLayers paints them in list order in two
 * passes. The header height set on the projection is the sum of the same bar constants that
 * WindBarTop and GraphTop use.
 */
using System.Collections.Generic;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.WidgetImageFactoryDNS;
using ReefExplorer;
using GenDrawing;

namespace Obviria.WidgetImageFactory
{
	public class SurfImageMaker
	{
		public SurfSpotData SurfSpotData { get; private set; }
		public SurfometerOptions Options { get; private set; }
		private SurfProjection _Projection = null;
		private float _ScaleRatio = 1f;
		private float _ZoomX = 1f;
		private float _LeftDeadBandWidth = 0f;

        public float ScaleRatio => _ScaleRatio;

        private const int DateBarHeight = 20;
		private const int StarBarHeight = 20;

		public bool LayerBackground { get; set; } = true;
        public bool LayerClouds { get; set; } = true;
		public bool LayerWind { get; set; } = true;
		public bool LayerSun { get; set; } = true;
		public bool LayerSwell { get; set; } = true;
		public bool LayerTemperatures { get; set; } = true;
		public bool LayerBaselines { get; set; } = true;
		public bool LayerDaysAndStars { get; set; } = true;

		private const int WindBarHeight = 30;

		public SurfImageMaker(SurfSpotData surfSpotData , Rectangle2D clientRectangle, SuperDate firstDay , HourMinMax hours , SurfometerOptions options , float zoomX , float leftDeadBandWidth)
		{
			SurfSpotData = surfSpotData;
			Options = options;
			_ZoomX = zoomX;

			// Example: a client height of 600 gives a ratio of 2, so a 226x600 rectangle becomes
			// 113x300 below, and the +1 after truncation widens it to 114x301.
			_ScaleRatio = (float)clientRectangle.Height / 300f;

            // The dead band arrives in output pixels and is converted to the unscaled space, the
            // same way as the rectangle.
            _LeftDeadBandWidth = leftDeadBandWidth / _ScaleRatio;
			Rectangle2DF r2 = new Rectangle2DF(
					 (float)clientRectangle.X / _ScaleRatio,
					 (float)clientRectangle.Y / _ScaleRatio,
					 (float)clientRectangle.Width / ScaleRatio,
					 (float)clientRectangle.Height / ScaleRatio
					);

			Rectangle2D r = new Rectangle2D((int)r2.X , (int)r2.Y , (int)r2.Width+1 , (int)r2.Height+1);

            _Projection = new SurfProjection(r , firstDay , hours);
			// The header is 70 (20 + 20 + 30) when the date and star bars are shown, otherwise 30
			// for the wind bar alone.
			if (options.DisplayDateAndStarsInBitmap)
				_Projection.HeaderHeight = DateBarHeight + StarBarHeight + WindBarHeight;
			else
				_Projection.HeaderHeight = WindBarHeight;

			// A 10-unit footer is reserved only when the fixed white hours bar option is checked.
			_Projection.FooterHeight = Options.GetCheckedAsBool(SurfometerOptions.FIXED_WHITE_HOURS_BAR) ? 10 : 0;
		}


		

		/// <summary>
		/// The wind bar starts under the date and star bars: at 40 when they are shown, otherwise
		/// at 0.
		/// </summary>
		private int WindBarTop
		{
			get
			{
				int t = 0;
				if (Options.DisplayDateAndStarsInBitmap)
					t += DateBarHeight + StarBarHeight;
				return t;
			}
		}

		/// <summary>
		/// The graph area begins under the wind bar, at 70 or 30, which matches the header height
		/// given to the projection.
		/// </summary>
		private int GraphTop
		{
			get
			{
				return WindBarTop + WindBarHeight;
			}
		}

		


        /// <summary>
        /// Builds the layers in painting order, so each later entry draws over earlier ones and
        /// moving an Add changes what overlaps what. Legend canvases skip the swell plot and
        /// instead get the text legend and the wave-height scale values.
        /// </summary>
        private List<SurfoLayer> BuildLayersList(WeatherItemFlow weather, SurfoLayerGraphics surfoCanvas)
        {
            Angle? offshoreHeading = SurfSpotData?.SurfSpot?.OffshoreWindHeading;
            Swell consolidatedHouleOlfiltree = SurfSpotData?.MixedSwellFiltered;
			Swell consolidatedHouleOlraw = SurfSpotData?.MixedSwellRaw;

			

            List<SurfoLayer> layersToDraw = new List<SurfoLayer>();

			if (this.LayerBackground)
			{
				LayerBackground layer = new LayerBackground(surfoCanvas);
				layersToDraw.Add(layer);
			}
			if (LayerSun)
			{
				LayerSun layer = new LayerSun(SurfSpotData, WindBarTop, WindBarHeight, surfoCanvas);
				layersToDraw.Add(layer);

				// Night shading is added only together with the sun layer, and only when the NIGHT
				// option is set.
				if (surfoCanvas.Options.Has(SurfometerOptions.NIGHT))
				{
					LayerNight night = new LayerNight(SurfSpotData, surfoCanvas);
					layersToDraw.Add(night);
				}
			}
			if (this.LayerClouds)
			{
				LayerClouds layer = new LayerClouds(weather, surfoCanvas);
				layersToDraw.Add(layer);
			}
			if (this.LayerWind)
			{
				LayerWind layer = new LayerWind(surfoCanvas, weather, WindBarTop, WindBarHeight, offshoreHeading);
				layersToDraw.Add(layer);
			}
			if (this.LayerSwell)
			{
				if (!surfoCanvas.IsLegend)
				{
					SwellList swells = null;
					if (SurfSpotData?.Swells != null)
					{
						swells = new SwellList(SurfSpotData?.Swells);
					}
					LayerSwell layer = new LayerSwell(surfoCanvas, consolidatedHouleOlfiltree, consolidatedHouleOlraw, swells, SurfSpotData?.SurfSpot?.Position);
					layersToDraw.Add(layer);
				}
			}
			if (surfoCanvas.IsLegend)
			{
				LayerTextLegend layer = new LayerTextLegend(consolidatedHouleOlfiltree, WindBarTop, WindBarHeight, surfoCanvas);
				layersToDraw.Add(layer);
			}
			if (LayerTemperatures)
			{
				LayerTemperature layer = new LayerTemperature(surfoCanvas, weather, GraphTop);
				layersToDraw.Add(layer);
			}
			if (LayerBaselines)
			{
				LayerWaveHeightGridLines layer = new LayerWaveHeightGridLines(surfoCanvas);
				layersToDraw.Add(layer);
				LayerTimeBaseline layer2 = new LayerTimeBaseline(surfoCanvas);
				layersToDraw.Add(layer2);
			}
			if (surfoCanvas.IsLegend)
			{
				LayerWaveHeightLegendValues layer = new LayerWaveHeightLegendValues(surfoCanvas, consolidatedHouleOlfiltree);
				layersToDraw.Add(layer);
			}


            Evaluateur.EvaluateurStyle surferStyle = Options.SurferStyle;

			Evaluateur evaluator = null;
			// Without a surf spot the evaluator stays null, and LayerStars receives null.
			if (SurfSpotData?.SurfSpot != null)
			{
				evaluator = new Evaluateur(
					SurfSpotData.SurfSpot.OffshoreWindHeading,
					surferStyle
					);
			}

			if (Options.DisplayDateAndStarsInBitmap && this.LayerDaysAndStars)
			{
				layersToDraw.Add(new LayerStars(
                        surfoCanvas,
                        DateBarHeight,
						StarBarHeight,
						evaluator,
						SurfSpotData?.CreateSwellAndWind()
						));
			}

			//////////////////////////////////////////////////////////
			// Injecting ZoomX in all layers
			//////////////////////////////////////////////////////////
			foreach (SurfoLayer layer in layersToDraw)
			{
				// These values are set after construction, so a layer reading ZoomX or
				// LeftDeadBandWidth in its constructor sees the defaults 1 and 0, not this maker's
				// values.
				layer.ZoomX = _ZoomX;
				layer.LeftDeadBandWidth = _LeftDeadBandWidth;
			}

			return layersToDraw;
		}

        /// <summary>
        /// Runs every layer's DrawBackground before any layer's Draw, so all backgrounds sit
        /// beneath all foregrounds whatever the list order.
        /// </summary>
        void RenderLayers(List<SurfoLayer> layers)
        {
            // DrawBackground
            foreach (SurfoLayer layer in layers)
                layer.DrawBackground();
            // Draw (everything, even background)
            foreach (SurfoLayer layer in layers)
                layer.Draw();
        }


		public void Draw(GenGraphics genGraphics)
        {
            WeatherItemFlow weather = SurfSpotData?.MixedWeather;
            
			SurfoLayerGraphics surfoCanvas = new SurfoLayerGraphics(Options)
            {
				GenGraphics = genGraphics,
				SurfProjection = this._Projection,
				IsLegend = false,
			};
            List<SurfoLayer> layersToDraw = BuildLayersList(weather, surfoCanvas);

            // A ratio of zero, which a zero client height produces, skips the transform. The push
            // and the pop below share the same test so they stay paired.
            if (_ScaleRatio != 0f)
                genGraphics.PushTransformTranslateScale((Point2DF)Point2D.Empty, _ScaleRatio);

            RenderLayers(layersToDraw);

			if (_ScaleRatio != 0f)
				genGraphics.PopTransform();
		}

		public void DrawLegend(GenGraphics genGraphics)
        {
            // The legend reads GetWeather(1) instead of the mixed weather flow that Draw uses.
            WeatherItemFlow weather = SurfSpotData?.GetWeather(1);
			SurfoLayerGraphics surfoCanvas = new SurfoLayerGraphics(Options)
			{
				GenGraphics = genGraphics,
				SurfProjection = this._Projection,
				IsLegend = true,
			};
            // Turns the sun layer off on this instance itself, so a later Draw on the same maker
            // also omits the sun and night layers.
            this.LayerSun = false;
            List<SurfoLayer> layersToDraw = BuildLayersList(weather, surfoCanvas);

			if (_ScaleRatio != 0f)
				genGraphics.PushTransformTranslateScale((Point2DF)Point2D.Empty, _ScaleRatio);

			RenderLayers(layersToDraw);

			if (_ScaleRatio != 0f)
				genGraphics.PopTransform();
		}

	}
}
