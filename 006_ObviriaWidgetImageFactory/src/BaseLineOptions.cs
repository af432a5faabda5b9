/*
 * Holds the settable options for a baseline chart: pixel spacing between Y-axis values, a big and
 * a small font size, colors for Y values, lines and the reference mark, and flags for which side Y
 * values sit on and whether day text goes on top. Each property only wraps a private field, and
 * the field initializers carry the defaults.
 */
using Obviria.Core;
using GenDrawing;

namespace Obviria.WidgetImageFactory
{

    public class BaseLineOptions
    {
        public int EspacePixelsEntreValeursOrdonnee { get { return _EspacePixelsEntreValeursOrdonnee; } set { _EspacePixelsEntreValeursOrdonnee = value; } }
        public float BigFontSize { get { return _BigFontSize; } set { _BigFontSize = value; } }
        public float SmallFontSize { get { return _SmallFontSize; } set { _SmallFontSize = value; } }
        public GenColor YValuesColor { get { return _YValuesColor; } set { _YValuesColor = value; } }
        public bool YValuesOnTheRight { get { return _YValuesOnTheRight; } set { _YValuesOnTheRight = value; } }
        public bool DayTextOnTop { get { return _DayTextOnTop; } set { _DayTextOnTop = value; } }
        public GenColor LinesColor { get { return _LinesColor; } set { _LinesColor = value; } }
        public GenColor RepereColor { get { return _RepereColor; } set { _RepereColor = value; } }

        /// <summary>
        /// Default gap of 40 pixels between successive Y-axis values.
        /// </summary>
        private int _EspacePixelsEntreValeursOrdonnee = 40;
        private float _BigFontSize = 13;
        private float _SmallFontSize = 8;
        private GenColor _YValuesColor = GenColor.Black;
        private bool _YValuesOnTheRight = false;
        private bool _DayTextOnTop = true;
        /// <summary>
        /// Lines default to black at alpha 50 of 255, so they draw faint and translucent.
        /// </summary>
        private GenColor _LinesColor = GenColor.FromArgb(50, GenColor.Black);
        private GenColor _RepereColor = GenColor.Black;
    }
}
