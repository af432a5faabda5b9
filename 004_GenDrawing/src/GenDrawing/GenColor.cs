/*
 * A mutable ARGB color with one byte per channel, named presets built through FromArgb, and
 * helpers that scale alpha or brightness, blend two colors, draw random colors from one shared
 * generator, and pack or format the channels. Derived colors come back as new values and the
 * receiver is left as it was. Channel math runs in float and is cast back to byte, so fractions
 * are dropped rather than rounded.
 */
using System;

namespace GenDrawing
{
	[Obviria.Core.Preserve(AllMembers = true)]
	public struct GenColor
	{
		public enum RandomColorType { FullRandom, Bright, Dark }

		public static readonly GenColor Transparent = FromArgb(0, 255, 255, 255);
		public static readonly GenColor Black = FromArgb(255, 0, 0, 0);
		public static readonly GenColor White = FromArgb(255, 255, 255, 255);
		public static readonly GenColor Red = FromArgb(255, 255, 0, 0);
		public static readonly GenColor Green = FromArgb(255, 0, 255, 0);
		public static readonly GenColor Blue = FromArgb(255, 0, 0, 255);
		public static readonly GenColor Empty = FromArgb(0, 0, 0, 0);
		public static readonly GenColor LightBlue = FromArgb(255, 173, 216, 230);
		public static readonly GenColor DarkGreen = FromArgb(255, 0, 100, 0);
		public static readonly GenColor DarkRed = FromArgb(255, 139, 0, 0);
		public static readonly GenColor DarkBlue = FromArgb(255, 0, 0, 139);
		public static readonly GenColor Orange = FromArgb(255, 255, 165, 0);
		public static readonly GenColor DarkCyan = FromArgb(255, 0, 139, 139);
		public static readonly GenColor Gold = FromArgb(255, 255, 215, 0);
		public static readonly GenColor Lavender = FromArgb(255, 230, 230, 250);
		public static readonly GenColor Gray = FromArgb(255, 128, 128, 128);
		public static readonly GenColor Violet = FromArgb(255, 238, 130, 238);
		public static readonly GenColor LightGray = FromArgb(255, 211, 211, 211);
		public static readonly GenColor Sand = FromArgb(255, 242, 209, 107);
		public static readonly GenColor LandBrown = FromArgb(255, 189, 169, 115);

		/// <summary>
		/// Every call to Random draws from this one generator; it is public and writable, so
		/// replacing it changes all later random colors.
		/// </summary>
		public static Random _StaticRandom = new();

		public byte A { get; set; }
		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }

		public GenColor Fade(byte opacity)
		{
			// Scales the existing alpha, so opacity 128 on A=255 gives 255*128/255 = 128, and 255
			// keeps A.
			return FromArgb((byte) (A * opacity / 255.0f), R, G, B);
		}

		/// <param name="opacity01">0f=transparent, 1f=opaque</param>
		public GenColor Fade(float opacity01)
		{
			// The value is not clamped; 0.5 on A=200 gives 100.
			return FromArgb((byte) (A * opacity01), R, G, B);
		}

		public GenColor FadeLuminance(float coef01)
		{
			// Alpha is kept; 0.5 on R=200 gives 100.
			return FromArgb(A, (byte) (R * coef01), (byte) (G * coef01), (byte) (B * coef01));
		}

		/// <summary>
		/// Supports coef between -1f and 1f (fade or amplify)
		/// </summary>
		public GenColor FadeOrAmplifyLuminance(float coef01)
		{
			if (coef01 > 1) coef01 = 1;
			if (coef01 < -1) coef01 = -1;
			
			// A negative coefficient scales toward black: -0.25 becomes 0.75, so R=200 gives 150.
			if (coef01 < 0)
			{
				float coef = 1f + coef01;
				byte r = (byte) (R * coef);
				byte g = (byte) (G * coef);
				byte b = (byte) (B * coef);
				return FromArgb(A, r, g, b);
			}
			else
			{
				// A positive coefficient shrinks each channel's distance to 255: R=0 with 0.5
				// leaves a gap of 0.5, giving 127 after truncation, and 1 gives white.
				float redGap = 1 - (R / 255f);
				float greenGap = 1 - (G / 255f);
				float blueGap = 1 - (B / 255f);
				float v = 1 - coef01;
				redGap *= v;
				greenGap *= v;
				blueGap *= v;
				byte r = (byte) ((1 - redGap) * 255);
				byte g = (byte) ((1 - greenGap) * 255);
				byte blue = (byte) ((1 - blueGap) * 255);
				return FromArgb(A, r, g, blue);
			}
		}	

		public bool IsEmpty
		{
			// Transparent is not empty, since its RGB is white.
			get { return A == 0 && R == 0 && G == 0 && B == 0; }
		}

		/// <summary>
		/// The sum is computed as an int (at most 765), so it cannot wrap before the division.
		/// </summary>
		public byte MediumRGBValue => (byte) ((R + G + B) / 3);
		public byte Max => Math.Max(Math.Max(R, G), B);

		public void GetARGB(out byte a, out byte r, out byte g, out byte b)
		{
			a = A;
			r = R;
			g = G;
			b = B;
		}

		public static GenColor Random(RandomColorType randomColorType)
		{
			// Bright picks channels in 128..255, Dark in 0..127 and FullRandom in 0..254, because
			// NextDouble stays below 1; alpha is always 255.
			double lo = randomColorType == RandomColorType.Bright ? 128 : 0;
			double span = randomColorType == RandomColorType.FullRandom ? 255 : 128;
			return new GenColor { A = 255, R = (byte)(lo + _StaticRandom.NextDouble() * span), G = (byte)(lo + _StaticRandom.NextDouble() * span), B = (byte)(lo + _StaticRandom.NextDouble() * span) };
		}

		public static GenColor FromArgb(byte a, byte r, byte g, byte b)
		{
			return new GenColor {A = a, R = r, G = g, B = b};
		}
		
		public static GenColor FromArgb(byte r, byte g, byte b)
		{
			return new GenColor {A = 255, R = r, G = g, B = b};
		}

		public static GenColor FromArgb(byte a, GenColor color)
		{
			return new GenColor {A = a, R = color.R, G = color.G, B = color.B};
		}
		
		public int ToArgb()
		{
			// Packs as 0xAARRGGBB; any alpha of 128 or more makes the int negative.
			return (R << 16) | (G << 8)  | B | (A << 24);
		}

		public static GenColor Interpolate(GenColor first, GenColor second, float coef01)
		{
			// Coefficients at or beyond the ends return an endpoint unchanged; 0.5 between 0 and
			// 255 gives 127.
			if (coef01 <= 0) return first;
			if (coef01 >= 1) return second;
			
			float coefInv = 1 - coef01;
			
			byte a = (byte) (first.A * coefInv + second.A * coef01);
			byte r = (byte) (first.R * coefInv + second.R * coef01);
			byte g = (byte) (first.G * coefInv + second.G * coef01);
			byte b = (byte) (first.B * coefInv + second.B * coef01);
			
			return FromArgb(a, r, g, b);
		}
		
		public GenColor Interpolate(GenColor second, float coef01)
		{
			if (coef01 <= 0) return this;
			if (coef01 >= 1) return second;
			
			float coefInv = 1 - coef01;
			
			byte a = (byte) (A * coefInv + second.A * coef01);
			byte r = (byte) (R * coefInv + second.R * coef01);
			byte g = (byte) (G * coefInv + second.G * coef01);
			byte b = (byte) (B * coefInv + second.B * coef01);

			return FromArgb(a, r, g, b);
		}

		public override bool Equals(object obj)
		{
			// Any object that is not a boxed GenColor, null included, compares unequal.
			return obj is GenColor && Equals((GenColor) obj);
		}

		public bool Equals(GenColor p)
		{
			return A == p.A && R == p.R && G == p.G && B == p.B;
		}

		public override int GetHashCode()
		{
			// Alpha is left out, so colors differing only in A share a hash, which still agrees
			// with Equals.
			return R ^ G ^ B;
		}

		public static bool operator ==(GenColor lhs, GenColor rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(GenColor lhs, GenColor rhs)
		{
			return !lhs.Equals(rhs);
		}

		/// <summary>
		/// Alpha comes last, as #RRGGBBAA.
		/// </summary>
		public string HexColor => "#" + R.ToString("X2") + G.ToString("X2") + B.ToString("X2") + A.ToString("X2");
		public string Hex6Color => "#" + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
		/// <summary>
		/// Keeps only the high hex digit of each channel, so 0xAD becomes A rather than rounding
		/// up.
		/// </summary>
		public string Hex3Color => "#" + R.ToString("X2")[0] + G.ToString("X2")[0] + B.ToString("X2")[0];
	}
}
