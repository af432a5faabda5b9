/*
 * Represents an ARGB colour as four byte channels in a value type, with a set of named preset
 * colours built once in the static constructor. Colours are created through the FromArgb overloads
 * or through Random, which draws from one shared Random instance. Fade, FadeLuminance and
 * Interpolate each return a new colour instead of altering the current one. Colours can be
 * exported as a packed 32-bit integer or as hexadecimal strings, and equality compares all four
 * channels.
 */
namespace GenDrawing
{
    using System;

    public struct GenColor
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        
        public static readonly GenColor Transparent;
        public static readonly GenColor Black;
        public static readonly GenColor White;
        public static readonly GenColor Red;
        public static readonly GenColor Green;
        public static readonly GenColor Blue;
        public static readonly GenColor Empty;
        public static readonly GenColor LightBlue;
        public static readonly GenColor DarkGreen;
        public static readonly GenColor DarkRed;
        public static readonly GenColor DarkBlue;
        public static readonly GenColor Orange;
        public static readonly GenColor DarkCyan;
        public static readonly GenColor Gold;
        public static readonly GenColor Lavender;
        public static readonly GenColor Gray;
        public static readonly GenColor Violet;
        public static readonly GenColor LightGray;
        public static readonly GenColor Sand;
        public static readonly GenColor LandBrown;
        /// <summary>
        /// Shared by every call to Random, so all calls draw from one sequence.
        /// </summary>
        public static Random _StaticRandom = new Random();

        /// <summary>
        /// Fills the preset fields once, before the type is first used. Transparent keeps white RGB
        /// with zero alpha, so it differs from Empty, which is all zero and equals
        /// default(GenColor).
        /// </summary>
        static GenColor()
        {
            GenColor.Transparent = GenColor.FromArgb(0, 255, 255, 255);
            GenColor.Empty = GenColor.FromArgb(0, 0, 0, 0);
            GenColor.Black = GenColor.FromArgb(255, 0, 0, 0);
            GenColor.White = GenColor.FromArgb(255, 255, 255, 255);
            GenColor.Red = GenColor.FromArgb(255, 255, 0, 0);
            GenColor.Green = GenColor.FromArgb(255, 0, 255, 0);
            GenColor.Blue = GenColor.FromArgb(255, 0, 0, 255);
            GenColor.LightBlue = GenColor.FromArgb(255, 173, 216, 230);
            GenColor.DarkGreen = GenColor.FromArgb(255, 0, 100, 0);
            GenColor.DarkRed = GenColor.FromArgb(255, 139, 0, 0);
            GenColor.DarkBlue = GenColor.FromArgb(255, 0, 0, 139);
            GenColor.Orange = GenColor.FromArgb(255, 255, 165, 0);
            GenColor.DarkCyan = GenColor.FromArgb(255, 0, 139, 139);
            GenColor.Gold = GenColor.FromArgb(255, 255, 215, 0);
            GenColor.Lavender = GenColor.FromArgb(255, 230, 230, 250);
            GenColor.Gray = GenColor.FromArgb(255, 128, 128, 128);
            GenColor.Violet = GenColor.FromArgb(255, 238, 130, 238);
            GenColor.LightGray = GenColor.FromArgb(255, 211, 211, 211);
            GenColor.Sand = GenColor.FromArgb(255, 242, 209, 107);
            GenColor.LandBrown = GenColor.FromArgb(255, 189, 169, 115);
        }

        /// <summary>
        /// Scales alpha by opacity/255 and keeps RGB. The product is formed in int before dividing,
        /// e.g. A=255 and opacity=128 give 32640/255 = 128.
        /// </summary>
        public GenColor Fade(byte opacity)
        {
            return GenColor.FromArgb((byte)((float)(this.A * opacity) / 255f), this.R, this.G, this.B);
        }

        /// <summary>
        /// Multiplies alpha by a 0..1 factor and truncates, leaving RGB unchanged, e.g. A=200 with
        /// 0.5 gives 100.
        /// </summary>
        public GenColor Fade(float opacity01)
        {
            return GenColor.FromArgb((byte)((float)this.A * opacity01), this.R, this.G, this.B);
        }


        /// <summary>
        /// Darkens by scaling R, G and B while keeping alpha. Results truncate, e.g. R=200 with 0.3
        /// gives 60, and R=255 with 0.5 gives 127.
        /// </summary>
        public GenColor FadeLuminance(float coef01)
        {
            return GenColor.FromArgb(this.A, (byte)((int)this.R * coef01), (byte)((int)this.G * coef01), (byte)((int)this.B * coef01));
        }
        public bool IsEmpty
        {
            get
            {
                // Only the all-zero colour counts as empty, so Transparent, with its RGB values of
                // 255, does not.
                return this.A == 0 && this.R == 0 && this.G == 0 && this.B == 0;
            }
        }
        public enum RandomColorType
        {
            FullRandom,
            Bright,
            Dark
        }

        public byte MediumRGBValue
        {
            // The sum is computed in int, so 255+255+0 = 510 does not wrap and the average is 170.
            get { return (byte)((this.R + this.G + this.B) / 3); }
        }
        public byte Max
        {
            get { return Math.Max(Math.Max(R, G), B); }
        }

        public void GetARGB(out byte a, out byte r, out byte g, out byte b)
        {
            a = this.A;
            r = this.R;
            g = this.G;
            b = this.B;
        }
        public static GenColor Random(RandomColorType randomColorType)
        {
            // Bright starts each channel at 128, while Dark and FullRandom start at 0. FullRandom
            // spans 255 and the other two span 128. Because NextDouble stays below 1, Bright
            // yields 128 to 255, Dark 0 to 127 and FullRandom 0 to 254. The colour is always fully
            // opaque.
            double lo = randomColorType == RandomColorType.Bright ? 128 : 0;
            double span = randomColorType == RandomColorType.FullRandom ? 255 : 128;
            return new GenColor
            {
                A = 255,
                R = (byte)(lo + _StaticRandom.NextDouble() * span),
                G = (byte)(lo + _StaticRandom.NextDouble() * span),
                B = (byte)(lo + _StaticRandom.NextDouble() * span)
            };
        }

        public static GenColor FromArgb(byte a, byte r, byte g, byte b)
        {
            return new GenColor
            {
                A = a,
                R = r,
                G = g,
                B = b
            };
        }

        /// <summary>
        /// This three-channel overload fixes alpha at 255, which is opaque.
        /// </summary>
        public static GenColor FromArgb(byte r, byte g, byte b)
        {
            return new GenColor
            {
                A = 255,
                R = r,
                G = g,
                B = b
            };
        }
        /// <summary>
        /// Keeps the RGB of color and replaces only its alpha.
        /// </summary>
        public static GenColor FromArgb(byte a, GenColor color)
        {
            return new GenColor
            {
                A = a,
                R = color.R,
                G = color.G,
                B = color.B
            };
        }
        public int ToArgb()
        {
            // Packs alpha into the top byte, followed by R, G and B. For example, White becomes
            // 0xFFFFFFFF, which reads as -1 once cast to int.
            return (int)((uint)(this.R << 16 | this.G << 8 | this.B | (int)this.A << 24));
        }

        public static GenColor Interpolate(GenColor first, GenColor second, float coef01)
        {
            // A coefficient at or beyond either end returns that endpoint unchanged, so no channel
            // is computed outside 0..255.
            if (coef01 <= 0)
                return first;
            if (coef01 >= 1)
                return second;
            var interpolateCoef01 = 1f - coef01;
            // Each channel is a weighted mean truncated to byte, e.g. Black to White at 0.25 gives
            // 255*0.25 = 63.75, stored as 63.
            return FromArgb((byte)(first.A * interpolateCoef01 + second.A * coef01), (byte)(first.R * interpolateCoef01 + second.R * coef01), (byte)(first.G * interpolateCoef01 + second.G * coef01), (byte)(first.B * interpolateCoef01 + second.B * coef01));
        }

        /// <summary>
        /// Uses the same blend as the static overload, with this colour as the first endpoint.
        /// </summary>
        public GenColor Interpolate(GenColor second, float coef01)
        {
            if (coef01 <= 0)
                return this;
            if (coef01 >= 1)
                return second;
            var interpolateCoef01 = 1f - coef01;
            return FromArgb((byte)(A * interpolateCoef01 + second.A * coef01), (byte)(R * interpolateCoef01 + second.R * coef01), (byte)(G * interpolateCoef01 + second.G * coef01), (byte)(B * interpolateCoef01 + second.B * coef01));
        }

        /// <returns>
        /// True if the objects are equal, false otherwise.
        /// </returns>
        /// <param name="obj">
        /// The value to test equality against.
        /// </param>
        public override bool Equals(object obj)
        {
            return obj is GenColor && this.Equals((GenColor)obj);
        }

        /// <returns>
        /// True if the objects are the same, false otherwise.
        /// </returns>
        /// <param name="p">
        /// The value to test equality against.
        /// </param>
        public bool Equals(GenColor p)
        {
            // A, R, G and B are all compared, so colours that differ only in opacity are not
            // equal. Transparent and White are therefore different.
            return this.A == p.A && this.R == p.R && this.G == p.G && this.B == p.B;
        }

        /// <summary>Generates a hash code for the GenColor.</summary>
        public override int GetHashCode()
        {
            // This ignores alpha, which still lets equal colours always share a hash.
            return this.R ^ this.G ^ this.B;
        }

        public static bool operator ==(GenColor lhs, GenColor rhs)
        {
            // Delegates to the typed Equals, so == also compares alpha.
            return lhs.Equals(rhs);
        }

        public static bool operator !=(GenColor lhs, GenColor rhs)
        {
            return !(lhs == rhs);
        }

        public string HexColor
        {
            get
            {
                // Alpha is written last, giving #RRGGBBAA, e.g. Transparent becomes #FFFFFF00.
                return $"#{R.ToString("X2")}{G.ToString("X2")}{B.ToString("X2")}{A.ToString("X2")}";
            }
        }
        public string Hex6Color
        {
            get
            {
                // Leaves alpha out, so colours that differ only in opacity give the same string.
                return $"#{R.ToString("X2")}{G.ToString("X2")}{B.ToString("X2")}";
            }
        }
        public string Hex3Color
        {
            get
            {
                // Takes only the high hex digit of each channel and does not round, e.g. LightBlue
                // (173, 216, 230) is AD, D8, E6 and gives #ADE.
                return $"#{R.ToString("X2")[0]}{G.ToString("X2")[0]}{B.ToString("X2")[0]}";
            }
        }
    }
}
