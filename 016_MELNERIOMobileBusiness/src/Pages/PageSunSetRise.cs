/*
 * Loads sunrise and sunset data for one surf spot and announces its arrival through the Started
 * event. In fake mode the sample model is stored and Started fires before Start returns. Otherwise
 * the download and JSON parsing run on a background task, so Start returns true at once and
 * Started fires later from that task, and only when the model was stored.
 */
using System;
using System.IO;
using System.Text;
using Obviria.Core;
using SkiaSharp;
using Obviria.WebSite.MVC.Models;
using GenDrawing;

namespace MELNERIO.Mobile.Business.Pages
{
    public class PageSunSetRise : Page
    {
        private SurfSpot _Spot;
        private SunSetRiseWidgetViewModel _ViewModel;

        /// <summary>
        /// When real data is loaded, handlers may run on the task's thread rather than the
        /// caller's.
        /// </summary>
        public event Action Started;

        public PageSunSetRise(SurfSpot spot)
        {
            this._Spot = spot;
        }

        public SunSetRiseWidgetViewModel ViewModel
        {
            get
            {
                return this._ViewModel;
            }
        }

        /// <summary>
        /// True means only that loading was started or the fake model stored; false follows a
        /// logged exception raised while doing so.
        /// </summary>
        public Boolean Start(Boolean fake)
        {

            try
            {
                if (fake)
                {
                    this._ViewModel = SunSetRiseWidgetViewModel.FromFake();
                    if (Started != null)
                        Started();
                }
                else
                {
                    // Errors inside this task are not caught by the surrounding try; they are logged
                    // inside the task and Started never fires.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            String url = String.Format("{0}/WebApi/SunSetRise?SpotId={1}&Plateform={2}", Magma.ObviriaRootUrl, _Spot.FID, Magma.Plateform);
                            string json;
                            using (StreamReader sr = new StreamReader(Magma.HttpDownloader.GetFileFromHttp(new Uri(url), -1).Stream, Encoding.UTF8))
                                json = sr.ReadToEnd();
                            // The model is assigned before Started fires, so handlers can read
                            // ViewModel.
                            this._ViewModel = ObviriaJSonSerializer.Deserialize<SunSetRiseWidgetViewModel>(json);
                            if (Started != null)
                                Started();
                        }
                        catch (Exception ex)
                        {
                            MobileLogger.LogError("PageSunSetRise.Start: " + ex);
                        }
                    });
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


    }
}
