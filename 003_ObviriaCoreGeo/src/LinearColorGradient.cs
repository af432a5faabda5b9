/*
 * Maps float values to colors between the Min and Max of a MinMax range, using a palette stored as
 * flat R,G,B byte triplets. Constructors fill the triplet array from a raw array, a Palette or a
 * PaletteKind, and InvertColors and OverSampleColors then reorder or resample it. GetColor works
 * out a value's fraction of the range, optionally after snapping the value down to a multiple of
 * Step, and picks the triplet at that fraction. No-data and out-of-range values come back as
 * transparent white.
 */
using System;
using Obviria.Core;
using Obviria.GenDrawing;
using GenColor = GenDrawing.GenColor;

namespace Obviria.CoreGeo
{
    public class LinearColorGradient
    {
        private MinMax _MinMax;
        private float _Step;
        /// <summary>
        /// Packed colors, three bytes per entry in R, G, B order, so entry n starts at index 3*n.
        /// </summary>
        private byte[] _Colors;

        public MinMax MinMax
        {
            get { return this._MinMax; }
        }
        public float Step
        {
            get { return this._Step; }
        }
        /// <summary>
        /// Turns each triplet into a fully opaque color, keeping the stored order.
        /// </summary>
        public GenColor[] GetColors()
        {
            byte[] colors = _Colors;
            GenColor[] gcolors = new GenColor[colors.Length / 3];
            for (int i = 0; i < colors.Length; i += 3)
            {
                gcolors[i / 3] = GenColor.FromArgb(255, colors[i], colors[i + 1], colors[i + 2]);
            }
            return gcolors;
        }
        /// <summary>
        /// Gives a continuous gradient (step 0) over -1000..0 with the NOAADepth palette.
        /// </summary>
        public static LinearColorGradient CreateForDepth()
        {
            return new LinearColorGradient(
                Obviria.GenDrawing.PalettesManager.GetColors(GenDrawing.PaletteKind.NOAADepth),
                new MinMax(-1000, 0),
                0);
        }
        /// <summary>
        /// Picks the shallowest of three fixed ranges that holds the matrix minimum. A minimum of
        /// -35 gives -50..0 in steps of 5, and any minimum below -50 gives -100..0 in steps of 10,
        /// so deeper values fall out of range.
        /// </summary>
        public static LinearColorGradient CreateForDepth(MinMax matrixAltitudeMinMax, PaletteKind palette = PaletteKind.Deep)
        {
            MinMax theMinMax;
            float step;
            if (matrixAltitudeMinMax.Min >= -20)
            {
                theMinMax = new MinMax(-20, 0);
                step = 1;
            }
            else
                if (matrixAltitudeMinMax.Min >= -50)
            {
                theMinMax = new MinMax(-50, 0);
                step = 5;
            }
            else
            {
                theMinMax = new MinMax(-100, 0);
                step = 10;
            }
            theMinMax = new MinMax(theMinMax.Min, 0);

            return new LinearColorGradient(
                palette,
                theMinMax,
                step);
        }
        /// <summary>
        /// Reverses the order of the triplets and keeps each one's R, G, B bytes together. Because
        /// it writes into a new array, an array passed to the constructor is left untouched.
        /// </summary>
        public void InvertColors()
        {
            byte[] colors = new byte[_Colors.Length];
            int itemsCount = _Colors.Length / 3;
            for (int i = 0, k= 0; i < itemsCount; i++)
            {
                int j = itemsCount - i - 1;
                colors[k + i * 3] = _Colors[k + j * 3];
                colors[k + 1 + i * 3] = _Colors[k + 1 + j * 3];
                colors[k + 2 + i * 3] = _Colors[k + 2 + j * 3];
            }
            _Colors = colors;
        }
        /// <summary>
        /// Keeps the given array itself, so later changes to it show in this gradient.
        /// </summary>
        public LinearColorGradient(byte[] colors, MinMax minMax, float step = 0)
        {
            _Step = step;
            _MinMax = minMax;
            _Colors = colors;
        }
        /// <summary>
        /// Flattens the palette colors into triplets; their alpha is not kept.
        /// </summary>
        public LinearColorGradient(Palette palette, MinMax minMax, float step = 0)
        {
            _Colors = new byte[palette.Colors.Length * 3];
            for (int i = 0; i < palette.Colors.Length; i++)
            {
                _Colors[i * 3] = palette.Colors[i].R;
                _Colors[i * 3 + 1] = palette.Colors[i].G;
                _Colors[i * 3 + 2] = palette.Colors[i].B;
            }
            _Step = step;
            _MinMax = minMax;
        }
        /// <summary>
        /// Looks the palette up by kind, then flattens it the same way as the Palette overload.
        /// </summary>
        public LinearColorGradient(PaletteKind palettekind, MinMax minMax, float step = 0)
        {
            Palette palette = Obviria.GenDrawing.PalettesManager.GetColors(palettekind);
            _Colors = new byte[palette.Colors.Length * 3];
            for (int i = 0; i < palette.Colors.Length; i++)
            {
                _Colors[i * 3] = palette.Colors[i].R;
                _Colors[i * 3 + 1] = palette.Colors[i].G;
                _Colors[i * 3 + 2] = palette.Colors[i].B;
            }
            _Step = step;
            _MinMax = minMax;
        }
        /// <summary>
        /// The four-byte buffer holds alpha, R, G, B in that order, which matches the argument
        /// order of FromArgb.
        /// </summary>
        public GenColor GetColor(float value)
        {
            byte[] argb = new byte[4];
            GetColor(value, argb);
            return GenColor.FromArgb(argb[0], argb[1], argb[2], argb[3]);
        }
        /// <summary>
        /// Writes each color as zero-padded R,G,B followed by a comma, one color per line, e.g.
        /// "012,034,255,".
        /// </summary>
        public string OutputForCode()
        {
            string ret = "";
            foreach(var item in this.GetColors())
            {
                ret += string.Format("{0:000},{1:000},{2:000},", item.R, item.G, item.B);
                ret += Environment.NewLine;
            }
            return ret;
        }
        public void GetColor(float value, byte[] argb)
        {
            // cas specifique
            if (DataMatrix.IsNoData(value))
            {
                // No-data gets alpha 0, so the pixel is transparent.
                argb[0] = 0; argb[1] = 255; argb[2] = 255; argb[3] = 255;
                return;
            }

            float vMax = _MinMax.Max;
            float vMin = _MinMax.Min;

            // calcul des deux delta
            float dataPerCent;
            // Values past either end get a fraction outside 0..1, which sends them into the
            // out-of-range branch below.
            if (value > vMax)
            {
                dataPerCent = 1.1f;
            }
            else if (value < vMin)
            {
                dataPerCent = -0.1f;
            }
            else
            {
                // Snaps the value down to a multiple of Step: -37 with step 5 gives floor(-7.4) =
                // -8, so -40.
                if (_Step > 0)
                {
                    // gradation par pas
                    value = ((int)Math.Floor(value / _Step) * _Step);
                }
                // A zero-size range maps every in-range value to the middle color.
                if (_MinMax.Size == 0)
                {
                    dataPerCent = 0.5f;
                }
                else
                {
                    // The fraction is the offset from Min over the range size, e.g. -250 in
                    // -1000..0 gives 0.75.
                    dataPerCent = (value - _MinMax.Min) / _MinMax.Size;
                }
            }
            if (dataPerCent < 0.0 || dataPerCent > 1)
            {
                // hors bornes
                argb[0] = 0; argb[1] = 255; argb[2] = 255; argb[3] = 255;
                return;
            }

            // The fraction times the entry count picks the entry: with 10 entries a fraction of
            // 0.35 gives entry 3, bytes 9 to 11. A fraction of exactly 1 would give entry 10, past
            // the end, so it is clamped to the last entry.
            int maxIndex = _Colors.Length / 3;
            if (_Colors != null)
            {
                int startIndex = 3 * (int)(dataPerCent * maxIndex);
                if (dataPerCent == 1)
                {
                    startIndex = 3 * (maxIndex - 1);
                }
                argb[0] = 255;
                argb[1] = _Colors[startIndex++];
                argb[2] = _Colors[startIndex++];
                argb[3] = _Colors[startIndex++];
            }
        }

        /// <summary>
        /// Returns a new gradient with the same range and step, whose palette is resampled to the
        /// requested count.
        /// </summary>
        public LinearColorGradient OverSampleColors(int numberOfColors)
        {
            return new LinearColorGradient(OverSampleColors(_Colors, numberOfColors), MinMax, Step);
        }
        /// <summary>
        /// Places each new entry i at position i/(n-1) along the source entries and blends its two
        /// neighbours linearly. Resampling 3 source colors to 5 puts entry 1 at 0.5, halfway
        /// between colors 0 and 1, and puts entry 4 exactly on color 2.
        /// </summary>
        static byte[] OverSampleColors(byte[] colors, int requestedNumberOfColors)
        {
            byte[] newColors = new byte[requestedNumberOfColors * 3];
            for (int i = 0; i < requestedNumberOfColors; i++)
            {
                float colorInd = ((float)i / (float)(requestedNumberOfColors - 1)) * (colors.Length / 3 - 1);
                int colorIndInt;
                colorIndInt = (int)colorInd;
                double cursor = colorInd - colorIndInt;
                // An exact hit copies the entry. This also stops the last entry from reading a
                // neighbour past the end of the array.
                if (cursor == 0)
                {
                    newColors[i * 3] = colors[colorIndInt * 3];
                    newColors[1 + i * 3] = colors[1 + colorIndInt * 3];
                    newColors[2 + i * 3] = colors[2 + colorIndInt * 3];
                }
                else
                {
                    byte ca, cb, cc;
                    byte cax = colors[0 + colorIndInt * 3];
                    byte cay = colors[1 + colorIndInt * 3];
                    byte caz = colors[2 + colorIndInt * 3];
                    byte cbx = colors[3 + colorIndInt * 3];
                    byte cby = colors[4 + colorIndInt * 3];
                    byte cbz = colors[5 + colorIndInt * 3];
                    // The byte cast truncates the blend, e.g. 100 and 201 at 0.5 give 150.
                    ca = (byte)(cbx * cursor + cax * (1 - cursor));
                    cb = (byte)(cby * cursor + cay * (1 - cursor));
                    cc = (byte)(cbz * cursor + caz * (1 - cursor));
                    newColors[i * 3] = ca;
                    newColors[1 + i * 3] = cb;
                    newColors[2 + i * 3] = cc;
                }
            }
            return newColors;
        }
    }
}
