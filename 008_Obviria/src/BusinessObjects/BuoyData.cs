/*
 * Holds the list of readings for one buoy station; its debugger display shows the item count with
 * wave height bounds.
 */
using System.Collections.Generic;
using ReefExplorer.Univers;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreUnits;

namespace Obviria.BusinessObjects
{
    [System.Diagnostics.DebuggerDisplay("{Items.Count} items - Min={MinMaxWaveHeight.Min}, Max={MinMaxWaveHeight.Max}")]
    public class BuoyData
    {
        public List<BuoyDataItem> Items;
    }
}
