/*
 * Pairs a surf spot with the URL of its polar image, built from the Widget controller's
 * PolarBitmap action with the spot's FID as route value "a".
 */
using Obviria.BusinessObjects;
using ReefExplorer;
using System;

namespace Obviria.WebSite.MVC.Models
{
    public class SurfSpotPolarViewModel
    {
        public SurfSpot Spot { get; private set; }

        public string ImageUrl { get; private set; }

        public static SurfSpotPolarViewModel CreateFromSurfSpot(SurfSpot surfSpot,IUrlHelperFumiste urlHelper)
        {
            int mapZoneFID = surfSpot.FID;

            return new SurfSpotPolarViewModel()
            {
                ImageUrl = urlHelper.Action("PolarBitmap", "Widget", new { a = mapZoneFID }),
                Spot = surfSpot,
            };
        }
    }
}
