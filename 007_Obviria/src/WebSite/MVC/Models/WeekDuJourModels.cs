using System.Collections.Generic;
using System.Drawing;
using Obviria.BusinessObjects;

namespace Obviria.WebSite.MVC.Models
{
    /// <summary>
    /// A view model meant to represent the best spots of the next couple of days,
    /// to be displayed on a graph, with horizontal bars representing the quality of the surf depending on the day.
    /// </summary>
    public class BestSpotsViewModel
    {
        /// <summary>
        /// The best spots, one entry per day.
        /// </summary>
        public List<BestSpotsForDayViewModel> BestSpotsPerDay { get; private set; }

        public BestSpotsViewModel()
        {
            BestSpotsPerDay = new List<BestSpotsForDayViewModel>();
        }
    }
    
    /// <summary>
    /// One entry of BestSpotsPerDay; the day is given only by its position in that list.
    /// </summary>
    public class BestSpotsForDayViewModel
    {
        /// <summary>
        /// The best spots for the day in question.
        /// </summary>
        public List<BestSpotViewModel> Spots { get; private set; }

        public BestSpotsForDayViewModel()
        {
            Spots = new List<BestSpotViewModel>();
        }
    }

    public class BestSpotViewModel
    {
        /// <summary>
        /// The name of the spot.
        /// </summary>
        public string SpotName { get; set; }
        /// <summary>
        /// In meters.
        /// </summary>
        public string WaveHeight { get; set; }
        /// <summary>
        /// <see cref="SurfSpotData.GetNumberOfStarsBitmap(out int, uint )"/>
        /// </summary>
        public string StarsBitmap { get; set; }
        /// <summary>
        /// to be used to query the atlas.
        /// </summary>
        public RectangleF PositionInAtlas { get; set; }
        
        /// <summary>
        /// Star count for the spot; StarsBitmap carries the matching bitmap text.
        /// </summary>
        public int NumberOfStars { get; set; }
    }
} 
