/*
 * Shows buoy wave data for one surf spot as a drawn widget. Start fills the view model, either
 * from a fake sample or by downloading JSON from the web API for the spot's FID and parsing it.
 * OnDraw then reads that stored model to plot wave heights over time and to overlay height, period
 * and direction text. Until Start has stored a model with wave heights, OnDraw draws no graph or
 * text and returns a blank white bitmap.
 */
using GenDrawing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Obviria.Core;
using SkiaSharp;
using Obviria.WebSite.MVC.Models;
using System.Linq;
using ReefExplorer;

namespace MELNERIO.Mobile.Business.Pages
{
    public class PageBuoy : DrawingPage
    {
        /// <summary>
        /// Spot given at construction; its FID selects the buoy data and its Name is the page
        /// title.
        /// </summary>
        private SurfSpot _Spot;
        /// <summary>
        /// Null until Start succeeds; read by OnDraw and exposed through the property below.
        /// </summary>
        private BuoyWidgetViewModel _BuoyWidgetViewModel;

        public PageBuoy(SurfSpot spot)
        {
            this._Spot = spot;
        }

        public BuoyWidgetViewModel BuoyWidgetViewModel
        {
            get
            {
                return this._BuoyWidgetViewModel;
            }
        }

        /// <summary>
        /// Returns true when a model was stored, and false after logging an exception from fake
        /// loading, download or parsing; the download runs synchronously on the calling thread.
        /// </summary>
        public override Boolean Start(Boolean fake)
        {

            try
            {
                if (fake)
                    this._BuoyWidgetViewModel = BuoyWidgetViewModel.FromFake();
                else
                {
                    Int32 spotId = _Spot.FID;
                    // For example, spot 42 gives the root URL followed by
                    // /WebApi/Buoy?SpotId=42&Plateform= and the platform value.
                    String url = String.Format("{0}/WebApi/Buoy?SpotId={1}&Plateform={2}", Magma.ObviriaRootUrl, spotId, Magma.Plateform);
                    string json;
                    using (StreamReader sr = new StreamReader(Magma.HttpDownloader.GetFileFromHttp(new Uri(url), -1).Stream, Encoding.UTF8))
                        json = sr.ReadToEnd();
                    this._BuoyWidgetViewModel = BuoyWidgetViewModel.FromJSon(json);
                }
                return true;
            }
            catch
            {
                MobileLogger.LogError("PageSurfometer.Start2");
                return false;
            }
        }

        public override String Title
        {
            get
            {
                return _Spot.Name;
            }
        }


        /// <summary>
        /// Builds a fresh bitmap of the requested size on each call; an exception anywhere during
        /// drawing yields null instead of a bitmap.
        /// </summary>
        public override GenBitmap OnDraw(Size2D imageSize)
        {
            try
            {
                // load in a 32-bit RGBA image
                SKBitmap oBitmap = new SKBitmap(imageSize.Width, imageSize.Height, true);

                GenGraphics gy = new GenGraphics(new SkiaSharp.SKCanvas(oBitmap));
                gy.TextGDIMode = false;
                gy.Clear(GenColor.White);

                GenColor bgColor = GenColor.FromArgb(235, 247, 255);
                GenColor foreColor = GenColor.FromArgb(94, 188, 255);

                OrthoGraphicsCanvas gao = new OrthoGraphicsCanvas(gy, imageSize, 1);
                gao.ModeBuoy = true;
                gao.InitializeAbsoluteGraph(0, 12);

                List<DateTime> ldt = new List<DateTime>();
                List<Double> ld = new List<Double>();
                // Multiplies every height by a factor that follows the system tick count, so
                // successive draws animate the curve: cosine 1 gives 1.1 and cosine -1 gives 0.9,
                // with one full cycle every 2π seconds, about 6.3 s.
                float scaleWave = 1f + (float)Math.Cos(Environment.TickCount / 1000f) / 10f;

                DateTime originEpoc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                if (this._BuoyWidgetViewModel?.WaveHeights != null)
                {
                    foreach (BuoyWidgetViewModel.DateAndWaveHeight daw in this._BuoyWidgetViewModel.WaveHeights)
                    {
                        // Epoch values are Unix seconds, converted here to UTC DateTime values for
                        // the time axis.
                        ldt.Add(originEpoc.AddSeconds(daw.Epoch));
                        ld.Add(daw.WaveHeightMeter * scaleWave);
                    }

                    gao.SetData(0, ldt.ToArray(), ld.ToArray(), foreColor, bgColor);
                    gao.Render(-1);

                    // Positions and font sizes below are written in base units and multiplied by
                    // this coefficient; with a coefficient of 2, the height text is drawn at (188,
                    // 100) in 110-point type.
                    float extensionCoef = gao.GetExtensionCoef();
                    gy.DrawText(this.BuoyWidgetViewModel.WaveHeightTextInteger + this.BuoyWidgetViewModel.WaveHeightTextDecimal, "Arial",
                        55 * extensionCoef, GenColor.Black,
                        new Point2DF(94 * extensionCoef, 50 * extensionCoef),
                        false, GenStringAlignment.Far, GenStringAlignment.Far);

                    gy.DrawText("m", "Arial",
                        15 * extensionCoef, GenColor.Black,
                        new Point2DF(102 * extensionCoef, 50 * extensionCoef),
                        false, GenStringAlignment.Near, GenStringAlignment.Far);

                    // Vertical separator between the height block on the left and the period and
                    // direction block on the right.
                    gy.DrawLine(new Point2DF(128 * extensionCoef, 10 * extensionCoef), new Point2DF(128 * extensionCoef, 50 * extensionCoef), GenColor.Black, 1, false, false);

                    gy.DrawText(this.BuoyWidgetViewModel.WavePeriodTextNoUnit, "Arial",
                        20 * extensionCoef, GenColor.Black,
                        new Point2DF(175 * extensionCoef, 50 * extensionCoef),
                        false, GenStringAlignment.Far, GenStringAlignment.Far);

                    gy.DrawText("s", "Arial",
                        15 * extensionCoef, GenColor.Black,
                        new Point2DF(177 * extensionCoef, 50 * extensionCoef),
                        false, GenStringAlignment.Near, GenStringAlignment.Far);

                    // The direction arrives in degrees and is shown through Angle's text form,
                    // right-aligned above the period.
                    Angle dir = Angle.FromDeg(this.BuoyWidgetViewModel.WaveDirectionDegree);
                    gy.DrawText(dir.ToText(true), "Arial",
                        20 * extensionCoef, GenColor.Black,
                        new Point2DF(175 * extensionCoef, 10 * extensionCoef),
                        false, GenStringAlignment.Far, GenStringAlignment.Near);
                }
                return new GenBitmap(oBitmap);
            }
            catch
            {
                return null;
            }
        }

    }
}
