using System.Reflection;
using GenDrawing;
using Obviria.Core;

namespace Obviria.GenDrawing;

/// <summary>
/// Classe représentant une palette de couleurs qui peuvent subir une interpolation entre elles
/// </summary>
public class Palette
{
    /// <summary>
    /// Liste des couleurs que contient la palette
    /// </summary>
    public GenColor[] Colors;

    /// <summary>
    /// Obtient une couleur parmi les couleurs de la palette en effectuant des interpolations.
    /// </summary>
    /// <remarks>
    /// Si percent01 correspond exactement à une couleur de la palette on obtient cette couleur.
    /// Sinon cette fonction interpole pour obtenir la couleur exacte.
    /// </remarks>
    /// <param name="percent01">Position de la couleur parmi les couleurs de la palette, cette valeur est comprise entre 0 et 1 et doit être ajusté en conséquence</param>
    /// <param name="a">Composante alpha de la couleur obtenue</param>
    /// <param name="r">Composante rouge de la couleur obtenue</param>
    /// <param name="g">Composante verte de la couleur obtenue</param>
    /// <param name="b">Composante bleue de la couleur obtenue</param>
    public void GetColor(float percent01, out byte a, out byte r, out byte g, out byte b)
    {
        // Sélection de la position le long de la palette
        float exactPosition = this.Colors.Length * percent01;
        // Truncation picks the lower palette entry; with 380 colours and percent01 = 0.5,
        // exactPosition is 190.0 and position is 190.
        int position = (int)exactPosition;
        // The fraction past the lower entry (190.4 - 190 = 0.4) is the share of the next colour.
        float ratio = exactPosition - position;
        GenColor objColor;
        // At percent01 = 1, or once position reaches the second-to-last index, the last colour is
        // returned without interpolation, and position + 1 never leaves the array.
        if (position >= this.Colors.Length - 1)
        {
            objColor = this.Colors[this.Colors.Length - 1];
        }
        else
        {
            var color1 = this.Colors[position];
            var color2 = this.Colors[position + 1];
            objColor = color1.Interpolate(color2, ratio);
        }
        
        a = objColor.A;
        r = objColor.R;
        g = objColor.G;
        b = objColor.B;
    }

    /// <summary>
    /// Définie la première couleur de la palette à <paramref name="color"/>
    /// </summary>
    public void SetFirstColor(GenColor color)
    {
        this.Colors[0] = color;
    }

    /// <summary>
    /// Définie la dernière couleur de la palette à <paramref name="color"/>
    /// </summary>
    public void SetLastColor(GenColor color)
    {
        this.Colors[this.Colors.Length - 1] = color;
    }
}

/// <summary>
/// Gestionnaire d'objets <see cref="Palette"/>
/// </summary>
public static class PalettesManager
{
    private static bool _Loaded;
    private static GenBitmap _Bitmap;

    static PalettesManager()
    {
        LoadIfNecessary();
    }

    private static void LoadIfNecessary()
    {
        if (!_Loaded)
        {
            // The flag is set before loading, so a failed load is not retried on the next call.
            _Loaded = true;

            Assembly assembly = Assembly.GetExecutingAssembly();
            // Two resource names are tried in turn because the embedded image may sit under either
            // name depending on the build; if neither exists, stream stays null and FromStream
            // receives null.
            var stream = assembly.GetManifestResourceStream("Obviria.GenDrawing.Skia.Net8.Palettes.png");
            if (stream == null)
                stream = assembly.GetManifestResourceStream("Obviria.GenDrawing.Skia.Palettes.png");
            _Bitmap = GenBitmap.FromStream(stream);
            stream.Dispose();
        }
    }

    /// <summary>
    /// Obtient un objet <see cref="Palette"/> décrivant les couleurs correspondant au type de palette correspondant à <paramref name="paletteKind"/>
    /// </summary>
    public static Palette GetColors(PaletteKind paletteKind)
    {
        LoadIfNecessary();

        // Each palette band in the image is 43 pixels tall (32 + 5 + 3 + 1 + 2), starting 10
        // pixels down; for example, kind 2 starts at y = 10 + 86 = 96.
        int yPart = 10 + ((int)(paletteKind) * (32 + 5 + 3 + 1 + 2));
        int y = yPart + 2;

        // Only one row is read, 2 pixels into the band, covering 380 pixels from x = 96; the
        // palette always holds 380 colours.
        Rectangle2D onePixelLine = new Rectangle2D(96, y, 380, 1);
        var array = _Bitmap.GetBytesBGRA(onePixelLine);
        var type = _Bitmap.ColorType;

        GenColor[] colors = new GenColor[380];
        int index = 0;
        for (int i = 0; i < 380; i++)
        {
            // The bytes are read in B, G, R, A order, 4 per pixel, which is 1520 bytes for the
            // row.
            byte b = array[index++];
            byte g = array[index++];
            byte r = array[index++];
            byte a = array[index++];

            // When the bitmap stores RGBA, the first and third bytes hold R and B, so they are
            // swapped back.
            if (type == SkiaSharp.SKColorType.Rgba8888)
            {
                var t = r;
                r = b;
                b = t;
            }

            colors[i] = GenColor.FromArgb(a, r, g, b);
        }

        Palette p = new Palette { Colors = colors };
        return p;
    }
}
