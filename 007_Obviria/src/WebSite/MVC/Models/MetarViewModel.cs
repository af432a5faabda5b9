/*
 * Holds a METAR observation for display: the time, the station name and a list of key/value
 * entries.
 */
using Obviria.BusinessObjects;
using System.Collections.Generic;

namespace Obviria.WebSite.MVC.Models
{
    public class MetarViewModel
    {
        public string Time { get; set; }
        public string StationName { get; set; }

        public List<MetarKeyValue> Infos { get; set; }

        public MetarViewModel()
        {
            // Infos starts as an empty list, so entries can be added without a null check.
            this.Infos = new List<MetarKeyValue>();
        }
    }
}
