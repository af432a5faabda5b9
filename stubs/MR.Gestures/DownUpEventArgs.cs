// Stand-in for the MR.Gestures library (not served): the finger down/up arguments, with the members 005 reads.
using System;
using Microsoft.Maui.Graphics;

namespace MR.Gestures
{
    public class DownUpEventArgs : EventArgs
    {
        public DownUpEventArgs(Point[] touches)
        {
            Touches = touches;
        }

        /// <summary>The fingers on the view, in device-independent units relative to the view.</summary>
        public Point[] Touches { get; }

        /// <summary>Set by a handler that consumed the touch; the host stops delivering it to outer views.</summary>
        public bool Handled { get; set; }
    }
}
