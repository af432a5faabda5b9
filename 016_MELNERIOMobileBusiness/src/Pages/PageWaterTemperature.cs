/*
 * Fetches a spot's water temperature series and draws it as a curve on a bitmap. Start must run
 * first. It fills the view model either from fake data or from JSON downloaded from the server's
 * WebApi, and it reports success as a bool. OnDraw then turns each sample into a (time, Celsius)
 * point. It passes the series to an ortho graph canvas, which renders it onto a white Skia bitmap.
 */
using System;
using System.Collections.Generic;
using GenDrawing;
using Obviria.Core;
using Obviria.WebSite.MVC.Models;

namespace MELNERIO.Mobile.Business.Pages
{
    public class PageWaterTemperature : DrawingPage
    {
        private SurfSpot _Spot;
        private WaterTemperatureWidgetViewModel _ViewModel;

        public PageWaterTemperature(SurfSpot spot)
        {
            _Spot = spot;
        }

        public override string Title => "Water Temperature";

        public WaterTemperatureWidgetViewModel ViewModel => _ViewModel;

        public override bool Start(bool fake)
        {
            bool result = false;
            try
            {
                if (fake)
                {
                    _ViewModel = WaterTemperatureWidgetViewModel.FromFake();
                }
                else
                {
                    // The query string carries the spot's FID and the platform. The response body
                    // is read whole as UTF-8 text, and the reader is disposed before parsing.
                    String url = String.Format("{0}/WebApi/WaterTemperature?SpotId={1}&Plateform={2}", Magma.ObviriaRootUrl, _Spot.FID, Magma.Plateform);
                    String fileContent;
                    using (var reader = new System.IO.StreamReader(Magma.HttpDownloader.GetFileFromHttp(new Uri(url), -1).Stream, System.Text.Encoding.UTF8))
                    {
                        fileContent = reader.ReadToEnd();
                    }

                    _ViewModel = WaterTemperatureWidgetViewModel.FromJSon(fileContent);
                }

                result = true;
            }
            catch (Exception)
            {
                // Any download or parse failure is logged and turns into false. _ViewModel is only
                // assigned after a successful parse, so it keeps its earlier value.
                MobileLogger.LogError("PageSurfometer.Start2");
                result = false;
            }
            return result;
        }


        /// <summary>
        /// Returns null instead of throwing when drawing fails, including when Start never
        /// succeeded and _ViewModel is still null.
        /// </summary>
        public override GenBitmap OnDraw(Size2D imageSize)
        {
            try
            {
                var bmp = new SkiaSharp.SKBitmap(imageSize.Width, imageSize.Height, true);
                var g = new GenGraphics(new SkiaSharp.SKCanvas(bmp));
                g.Clear(GenColor.White);


                var couleurCourbe2 = GenColor.FromArgb(0x90, 0xA5, 0xE8);
                var couleurPlafondBleu = GenColor.FromArgb(0, 0, 0, 0);



                var orthoOutils = new OrthoGraphicsCanvas(g, imageSize, 1);
                orthoOutils.TopPixelY = 42f * orthoOutils.GetExtensionCoef();
                orthoOutils.InitializeRelativeGraph(3d);

                var xData = new List<DateTime>();
                var yData = new List<double>();

                var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                foreach (var tempData in _ViewModel.Temperatures)
                {
                    // Epoch counts seconds since 1970-01-01 UTC, so a value of 86400 becomes
                    // 1970-01-02 00:00 UTC.
                    xData.Add(epoch.AddSeconds(tempData.Epoch));
                    yData.Add((double)tempData.TemperatureCelcius);
                }

                orthoOutils.TextColor = GenColor.FromArgb(100, GenColor.Black);
                orthoOutils.TextDiscreteColor = GenColor.FromArgb(100, GenColor.Black);
                orthoOutils.SetData(0, xData.ToArray(), yData.ToArray(), couleurPlafondBleu, couleurCourbe2);
                orthoOutils.Render();


                return new GenBitmap(bmp);

            }
            catch (Exception ex)
            {
                Obviria.Core.Data.Logger.Error(ex); return null;
            }
        }
    }
}
