/*
 * Builds the wave map widget data for a spot. This is an image URL for the Widget controller's
 * WaveMapImage2 action, with the date and map zone as route values, a fixed 300 × 256 image size
 * and the map zone FID as text.
 */
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.Core.Data;
using System;
using System.Drawing;

namespace Obviria.WebSite.MVC.Models
{
    public class WaveMapViewModel
    {
        public string WaveMapUrl { get; set; }
        public string MapZoneFID { get; set; }
        public Size ImageSize { get; set; }



        public static WaveMapViewModel CreateFromSurfSpot(SurfSpot surfSpot, SuperDate superDate, IUrlHelperFumiste urlHelper)
        {
            WaveMapViewModel viewModel = new WaveMapViewModel();

            // The map is requested for twelve hours after the given date, passed through
            // Make3HoursModulo and then formatted with FormatteGmt10Digits.
            SuperDate waveMapDate = superDate.AddHours(12).Make3HoursModulo();
            int mapZoneFID = surfSpot.MapZone.FID;
            var routeValues = new { dateString = waveMapDate.FormatteGmt10Digits(), mapZoneFID=mapZoneFID };
            string urlWm = urlHelper.Action("WaveMapImage2", "Widget", routeValues);



            viewModel.WaveMapUrl = urlWm;
            viewModel.ImageSize = new Size(300, 256);
            viewModel.MapZoneFID = mapZoneFID.ToString();

            Logger.Debug("WaveMap END");
            return viewModel;
        }
    }
}
