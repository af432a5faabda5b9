/*
 * Groups a station name, a remark and a list of SingleTideViewModel entries, and exposes the first
 * entry for quick display.
 */
using Obviria.Core;
using System.Collections.Generic;

namespace Obviria.WidgetModels
{
	[Obviria.Core.Preserve(AllMembers = true)]
	public class TideViewModel
    {
        public TideViewModel()
        {
            StationName = "-";
            TidesForAllDays = new List<SingleTideViewModel>();
        }
        public string StationName
        {
            get;
            set;
        }

        public string Remark
        {
            get;
            set;
        }

        public List<SingleTideViewModel> TidesForAllDays
        {
            get;
            set;
        }
        public SingleTideViewModel FirstDay
        {
            get
            {
                // When the list is null or empty this returns a new placeholder, not a stored one,
                // so changes made to it are lost.
                if (TidesForAllDays == null || TidesForAllDays.Count == 0)
                    return new SingleTideViewModel();

                return TidesForAllDays[0];
            }
        }
    }
}
