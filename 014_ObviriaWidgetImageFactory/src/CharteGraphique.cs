/*
 * Shared static drawing styles: the two date-band colours, the font family, and the text size that
 * LayerStars uses for the day label.
 */
using Obviria.GenDrawing;

namespace Obviria.WidgetImageFactory
{
    static class CharteGraphique
    {
        /*****************styles*********************/
        public static GenColor ColorBasBandeauDates = GenColor.FromArgb(144, 163, 190);
        public static GenColor ColorHautBandeauDates = GenColor.FromArgb(197, 208, 222);

        public static string FontName = "Arial";
        public static float TextSizeDuJourModeWidget = 11;

    }
}
