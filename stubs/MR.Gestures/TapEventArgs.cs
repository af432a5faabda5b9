// Stand-in for the MR.Gestures library (not served): the tap arguments, with the members 005 reads.
using System;
using Microsoft.Maui.Graphics;

namespace MR.Gestures
{
    public class TapEventArgs : EventArgs
    {
        public TapEventArgs(Point center)
        {
            Center = center;
        }

        /// <summary>Where the tap landed, in device-independent units relative to the view.</summary>
        public Point Center { get; }

        /// <summary>Set by a handler that consumed the tap; the host stops delivering it to outer views.</summary>
        public bool Handled { get; set; }
    }
}
