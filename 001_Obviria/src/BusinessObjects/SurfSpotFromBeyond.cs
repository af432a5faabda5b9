/*
 * Spot record from an outside provider, holding position, name, provider flag and a Guid
 * identifier.
 */
using System;
using Obviria.Core;
using ReefExplorer;

namespace Obviria.BusinessObjects
{
    public class SurfSpotFromBeyond
    {
        public LatLon Position { get; set; }
        public string Name { get; set; }
        public BeyondProvider Provider { get; set; }
        public Guid Guid { get; set; }

        [Flags]
        public enum BeyondProvider { None = 0, MSW = 1, WS = 2, OSR = 3, Allosurf = 4 };
    }
}
