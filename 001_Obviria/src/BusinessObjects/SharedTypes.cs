using System;
using System.Linq;
using GenDrawing;
using ReefExplorer;
using Obviria.Core;
using Obviria.CoreUnits;
using Obviria.GenDrawing;

namespace Obviria.BusinessObjects
{
    /// <summary>
    /// Type of modifications allowed on forecasts after the gribs are mooved from cache folder to archive folder
    /// </summary>
    public enum Moderation
    {
        /// <summary>
        /// Values are stored as numbers, so keep them fixed.
        /// </summary>
        PasChecke = 0,
        Rejete = 1,
        Accepte = 2
    }

    public enum DepthUnit
    {
        Unknown = 0,
        Meter = 1,
        Feet = 2
    }

    public enum ChartSource
    {
        None = 0,
        /// <summary>
        /// Numbering starts at 1 after None; inserting a member renumbers those that follow.
        /// </summary>
        VirtualEarth_Map,                           // Display the Virtual Earth road maps
        VirtualEarth_Hybrid,                        // Display the Virtual Earth satellite hybrid maps
        VirtualEarth_Photo,                         // Display the Virtual Earth high resolution photos(only usable at high zoom level)

        YahooMaps_Photo,
        
        Esri_Grey,

        OpenStreetMap,
        VirtualEarth5Modern,
    }

    public enum TypeReport
    {
        /// <summary>
        /// Explicit values, which do not start at zero.
        /// </summary>
        RssNews = 3,
        ObviRiaInfo = 4,
    };

    public enum WindOffShore
    {
        SideShore = 0,
        OffShore,
        OnShore,
    };
    public struct MetarKeyValue
    {
        public string Key, Value;
    }

    public interface ICommandLine
    {
        void ListNearestBuoys();
        void FindSpotShortZoneNameDoubles();        
    }

    public interface IUrlHelperFumiste
    {
        string Action(string actionName, string controllerName, object routeValues);
    }
}
