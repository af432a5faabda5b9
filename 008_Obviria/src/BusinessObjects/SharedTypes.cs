/*
 * Shared enumerations: how wind blows relative to the shore, and which imagery source a chart tile
 * is drawn from.
 */
using ReefExplorer;
using Obviria.Core;
using Obviria.CoreUnits;
using Obviria.DAL;

namespace Obviria.BusinessObjects
{
    public enum WindOffShore
    {
        SideShore,
        OffShore,
        OnShore
    }

    public enum ChartSource
    {
        None,
        VirtualEarth_Map,
        VirtualEarth_Hybrid,
        VirtualEarth_Photo,
        YahooMaps_Photo,
        Esri_Grey
    }
}
