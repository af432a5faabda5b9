/*
 * Shared static styling: the bottom and top colors of the dates band, the font name, and the
 * widget-mode day text size.
 */
using Obviria.Core;
using GenDrawing;

namespace Obviria.WidgetImageFactory
{
    static class CharteGraphique
    {
        public static GenColor ColorBasBandeauDates = GenColor.FromArgb(144, 163, 190);
        public static GenColor ColorHautBandeauDates = GenColor.FromArgb(197, 208, 222);

        public static string FontName = "Arial";
        public static float TextSizeDuJourModeWidget = 11;
    }

}
