/*
 * Stores a direction as radians wrapped into (−π, π], with one sentinel radian value marking
 * Empty. FromDeg, FromRad and FromText all go through the private constructor, which does the
 * wrapping, so arithmetic results come out wrapped as well. Degree, Degree180 and Degree360 read
 * the value in different ranges, and each throws on Empty. The static constructor builds a table
 * of 32 compass labels once, and both FromText and ToText use it. Interpolate, GetDistance and
 * GetMediumValue take care of the wrap-around when combining several angles.
 */
using Obviria.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ReefExplorer
{
    [DebuggerDisplay("{DebugDisplay}")]
    public struct Angle
    {
        /// <summary>
        /// This field is public and writable, so assigning it directly skips the wrapping done in
        /// the constructor.
        /// </summary>
        public double AngleRad;

        public static readonly Angle Angle90 = Angle.FromRad(Math.PI / 2);
        public static readonly Angle Angle0 = Angle.FromRad(0);
        public static readonly Angle Angle180 = Angle.FromRad(Math.PI);
        public static readonly Angle Angle360 = Angle.FromRad(Math.PI * 2);
        /// <summary>
        /// IsEmpty compares AngleRad against exactly this value, and the constructor skips wrapping
        /// for it so that it stays unchanged.
        /// </summary>
        public static readonly Angle Empty = Angle.FromRad(666.666);

        static Angle()
        {
            // Sixteen labels, each followed by a "+" variant 11.25° further on, give 32 entries
            // spaced 11.25° apart: N at 0°, N+ at 11.25°, NNE at 22.5°, up to NNW+ at 348.75°.
            // _Directions keeps them in that order, so index × 11.25 is the label's heading.
            var letters = new string[] { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };
            _WindDirections = new Dictionary<string, Angle>();
            _Directions = new List<string>();
            double deg = 0;
            foreach (var letter in letters)
            {
                _WindDirections.Add(letter, Angle.FromDeg(deg));
                _Directions.Add(letter);
                deg += 11.25;
                _WindDirections.Add(letter + "+", Angle.FromDeg(deg));
                _Directions.Add(letter + "+");
                deg += 11.25;
            }
        }

        /// <summary>
        /// Tries, in order: "#" for Empty, then a number in degrees (invariant culture, so "." is
        /// the decimal mark, then the current culture), then a compass label. Any other text returns Empty instead of
        /// throwing.
        /// </summary>
        public static Angle FromText(string text)
        {
            if (text == "#") return Empty;

            if (Double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double text2Double)
                || Double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out text2Double))
                return Angle.FromDeg(text2Double);

            // The lookup uses the dictionary's default case-sensitive comparer, so "ne" is not
            // found and yields Empty.
            if (!_WindDirections.TryGetValue(text, out var angle))
                angle = Angle.Empty;

            return angle;
        }

        public string ToText(bool inLetters, bool useDigitsInAwayFromLetterDirection = false, bool usePlusMinusForLetterDirection = true, bool add180 = false)
        {
            if (this.IsEmpty)
                return "#";

            if (!inLetters)
                return this.Formatte360();

            // Degree is in (−180, 180]. Adding 180 and the two corrections bring it into [0, 360],
            // and the modulo then turns 360 into 0.
            var deg = this.Degree;
            if (add180)
                deg += 180;

            if (deg > 360)
                deg -= 360;
            if (deg < 0)
                deg += 360;

            // Rounding deg / 11.25 picks the nearest label index, from 0 to 32. Example: 100°
            // gives 8.89, which rounds to 9, "E+" (101.25°). With
            // useDigitsInAwayFromLetterDirection the gap of 0.11 exceeds 0.04, so "100.0" is
            // returned instead.
            deg = deg % 360;

            // c'EST FACILITE ! IL SUFFIT D'UTILISER MANUELLEMENT UNE TABLE POUR ASSOCIER AUX DIRECTION EN LETTRE (SINON PROBLEME TRIGO)
            var letterNumber = (int)Math.Round(deg / 11.25);

            // toujours plus joli
            if (useDigitsInAwayFromLetterDirection)
                if (Math.Abs(letterNumber - deg / 11.25) > 0.04)
                    return this.Formatte360();

            // An index of 32 comes from a heading just under 360°, which wraps back to N.
            if (letterNumber == _Directions.Count())
                letterNumber = 0;

            var direction = _Directions[letterNumber];
            // Trimming "+" reports the label 11.25° below: "E+" becomes "E".
            if (inLetters && !usePlusMinusForLetterDirection)
                direction = direction.TrimEnd('+');

            return direction;
        }

        public double Cos()
        {
            return Math.Cos(this.AngleRad);
        }

        public double Sin()
        {
            return Math.Sin(this.AngleRad);
        }

        public static Angle FromRad(double rad)
        {
            return new Angle(rad);
        }

        public static Angle FromDeg(double deg)
        {
            return new Angle(FastMath.DegToRad(deg));
        }

        /// <summary>
        /// The constructor is private so that every value goes through wrapping; FromDeg(270)
        /// stores −π/2.
        /// </summary>
        private Angle(double angleRad)
        {
            if (angleRad != 666.666)
                angleRad = WrapToMinusPiPi(angleRad);

            this.AngleRad = angleRad;
        }

        public string DebugDisplay
        {
            get
            {
                if (this.IsEmpty)
                    return "---°";
                // Example: 12.34° becomes "~12.3°" because rounding changed it, while 45° shows as
                // "45°". ToString uses the current culture, so the decimal mark may be a comma.
                var degreeRounded = Math.Round(FastMath.RadToDeg(this.AngleRad) * 10) / 10; // pour 0,05 exact
                var degree = FastMath.RadToDeg(this.AngleRad);
                var degreeString = degreeRounded.ToString() + "°";
                if (degree != degreeRounded)
                    degreeString = "~" + degreeString; // "arrondi"
                return degreeString;
            }
        }

        public Angle Add(Angle value)
        {
            if (this.IsEmpty)
                throw new Exception();
            if (value.IsEmpty)
                throw new Exception();
            // The sum is wrapped again: 170° + 20° is stored as −170°.
            return new Angle(this.AngleRad + value.AngleRad);
        }

        public static Angle operator +(Angle a, Angle b)
        {
            return a.Add(b);
        }

        public Angle SwitchTrigoGeo()
        {
            // The mapping deg → 90 − deg is its own inverse: 30° goes to 60° and back to 30°.
            return Angle.FromDeg(90 - this.Degree);
        }

        public double Degree
        {
            get
            {
                if (this.IsEmpty)
                    throw new Exception();
                return FastMath.RadToDeg(this.AngleRad);
            }
        }

        public double RawRadian { get { return this.AngleRad; } }

        public double Degree180
        {
            get
            {
                if (this.IsEmpty)
                    throw new Exception();
                var angleDeg = FastMath.RadToDeg(this.AngleRad);
                // The stored value is already in (−180, 180], so only 180° changes, to −180°. The
                // result lies in [−180, 180).
                while (angleDeg >= 180)
                    angleDeg -= 360;
                while (angleDeg < -180)
                    angleDeg += 360;
                return angleDeg;
            }
        }

        public double Degree180Arrondi2Decimals
        {
            get
            {
                if (this.IsEmpty)
                    throw new Exception();
                var angleDeg = FastMath.RadToDeg(this.AngleRad);
                // Rounding happens before the range fold, so 179.996° rounds to 180 and is then
                // reported as −180.
                angleDeg = Math.Round(angleDeg * 100) / 100;
                while (angleDeg >= 180)
                    angleDeg -= 360;
                while (angleDeg < -180)
                    angleDeg += 360;
                return angleDeg;
            }
        }

        public double Degree360
        {
            get
            {
                if (this.IsEmpty)
                    throw new Exception();
                var angleDeg = FastMath.RadToDeg(this.AngleRad);
                // Maps into [0, 360): −90° gives 270°.
                while (angleDeg >= 360)
                    angleDeg -= 360;
                while (angleDeg < 0)
                    angleDeg += 360;
                return angleDeg;
            }
        }


        static double WrapToMinusPiPi(double angleRad)
        {

            // Each pass of the loop removes one full turn, so the work grows with the size of the
            // input. The result lies in (−π, π], and −π maps to π.
            while (angleRad <= -Math.PI)
                angleRad += Math.PI * 2;
            while (angleRad > Math.PI)
                angleRad -= Math.PI * 2;
            return angleRad;
        }

        public Angle Subtract(Angle other)
        {
            if (this.IsEmpty)
                throw new Exception();

            if (other.IsEmpty)
                throw new Exception();

            // Example: 10° − 350° (stored as −10°) gives 20°.
            return Angle.FromRad(this.AngleRad - other.AngleRad);
        }

        public static Angle operator -(Angle a, Angle b)
        {
            return a.Subtract(b);
        }

        public static Angle operator /(Angle a, double divider)
        {
            // Division works on the wrapped value, so 350° (stored as −10°) divided by 2 is −5°,
            // not 175°.
            return new Angle(a.AngleRad / divider);
        }

        public static Angle operator *(Angle a, double factor)
        {
            // The product is wrapped: 90° × 3 = 270° is stored as −90°.
            return new Angle(a.AngleRad * factor);
        }

        public Angle Abs()
        {
            if (this.IsEmpty)
                throw new Exception();
            // Since the value is in (−π, π], the result lies in [0, π]: −90° gives 90°.
            return Angle.FromRad(this.AngleRad > 0 ? this.AngleRad : -this.AngleRad);
        }

        public string Formatte180()
        {
            string str = "----";
            if (!this.IsEmpty)
            {
                // The value gets one decimal in the current culture and is left-padded to at least
                // 4 characters: 5 gives " 5.0".
                str = this.Degree180.ToString("f1");
                while (str.Length < 4)
                    str = " " + str;
            }

            return str;
        }

        public string Formatte360()
        {
            string str = "----";
            if (!this.IsEmpty)
            {
                // Same layout as Formatte180, but over [0, 360): −90° gives "270.0".
                str = this.Degree360.ToString("f1");
                while (str.Length < 4)
                    str = " " + str;
            }

            return str;
        }

        /// <summary>
        /// Static field initializers run before the static constructor body, so these null
        /// assignments do not undo the tables built there.
        /// </summary>
        static Dictionary<string, Angle> _WindDirections = null;
        static List<string> _Directions = null;

        public bool IsEmpty { get { return this.AngleRad == 666.666; } }

        /// <summary>
        /// Comparisons use the wrapped radians, so 350° (stored as −10°) is less than 10°.
        /// </summary>
        public static bool operator >(Angle a, Angle b)
        {
            return a.AngleRad > b.AngleRad;
        }

        public static bool operator <(Angle a, Angle b)
        {
            return a.AngleRad < b.AngleRad;
        }

        public static bool operator >=(Angle a, Angle b)
        {
            return a.AngleRad >= b.AngleRad;
        }

        public static bool operator <=(Angle a, Angle b)
        {
            return a.AngleRad <= b.AngleRad;
        }

        public Angle GetDistance(Angle other)
        {
            // The three candidates cover the direct gap and the gaps across 0°. For 350° and 10°
            // they are 340, 20 and 700, so 20° is returned; the result is in [0, 180].
            double directUs = Math.Abs(other.Degree360 - this.Degree360);
            double plusUs = Math.Abs((other.Degree360 + 360) - this.Degree360);
            double moinsUs = Math.Abs(other.Degree360 - (this.Degree360 + 360));
            return Angle.FromDeg(Math.Min(Math.Min(directUs, plusUs), moinsUs));
        }

        // interpolationCoef 0=angle1 1=angle2
        public static Angle Interpolate(Angle angle1, Angle angle2, double interpolationCoef)
        {
            if (angle1.IsEmpty)
                return Empty;
            if (angle2.IsEmpty)
                return Empty;

            // One end is shifted by 360 so that the blend follows the shorter arc: 350° and 10° at
            // 0.5 become −10 and 10, giving 0° rather than 180°.
            double deg1 = angle1.Degree360;
            double deg2 = angle2.Degree360;
            if (deg2 - deg1 > 180)
                deg2 -= 360;
            else if (deg2 - deg1 < -180)
                deg1 -= 360;

            return Angle.FromDeg(deg1 * (1 - interpolationCoef) + deg2 * interpolationCoef);
        }

        public static Angle GetMediumValue(List<(Angle, double)> angles)
        {
            if (angles == null || angles.Count == 0)
                throw new ArgumentException("La liste des angles ne doit pas être vide.");

            // Weighted mean of unit vectors: summing weight·cos and weight·sin and then taking
            // Atan2 avoids the wrap problem. 350° and 10° with equal weights average to 0°.
            double sumCos = 0.0;
            double sumSin = 0.0;
            double totalWeight = 0.0;

            foreach (var angleAndWeight in angles)
            {
                Angle angle = angleAndWeight.Item1;
                double weight = angleAndWeight.Item2;

                // A zero weight is accepted on its own; only a zero total is rejected below.
                if (weight < 0)
                    throw new ArgumentException("Les poids doivent être positifs.");

                // Calcul cumulatif des cos et sin pondérés
                sumCos += weight * Math.Cos(angle.AngleRad);
                sumSin += weight * Math.Sin(angle.AngleRad);
                totalWeight += weight;
            }

            // Normalisation
            if (totalWeight == 0)
                throw new ArgumentException("La somme des poids ne doit pas être nulle.");

            // Dividing both sums by the total does not change the angle Atan2 returns, since both
            // components scale alike.
            double meanCos = sumCos / totalWeight;

            // Conversion du résultat en angle moyen en radians
            double meanAngle = Math.Atan2(sumSin / totalWeight, meanCos);
            return Angle.FromRad(meanAngle);
        }

    }
}
