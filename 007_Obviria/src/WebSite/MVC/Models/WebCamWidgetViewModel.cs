/*
 * Holds the webcam widget's list of stations. Each entry has a name, a date, a thumbnail URL and a
 * landing page URL.
 */
using Obviria.BusinessInterfaces;
using System;
using System.Collections.Generic;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.WebSite.MVC.Models
{
    public class WebCamWidgetViewModel
    {
        public List<StationWM> Stations { get; private set; }

        public WebCamWidgetViewModel()
        {
            // Stations starts empty and has a private setter, so callers add entries to this same
            // list.
            this.Stations = new List<StationWM>();
        }

        public class StationWM
        {

            public  string StationName { get; set; }
            public DateTime Date { get; set; }
            public string ThumbnailMelnerioImageUrl { get; set; }
            public string LandingPageUrl { get; set; }

        }
    }
}
