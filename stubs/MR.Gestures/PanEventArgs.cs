// Stand-in for the MR.Gestures library (not served): the pan arguments, with the members 005 reads.
using System;
using Microsoft.Maui.Graphics;

namespace MR.Gestures
{
    public class PanEventArgs : EventArgs
    {
        public PanEventArgs(Point deltaDistance, Point totalDistance)
        {
            DeltaDistance = deltaDistance;
            TotalDistance = totalDistance;
        }

        /// <summary>Movement since the previous pan event.</summary>
        public Point DeltaDistance { get; }

        /// <summary>Movement since the finger went down.</summary>
        public Point TotalDistance { get; }
    }
}
