/*
 * Holds one swell component as a value: height, period, direction, spreading and a coefficient.
 * Its private fields are written only when a new value is built. The CloneAndSet and Set methods
 * return copies with one or two fields replaced. DiffPercent compares two swells using relative
 * height and period gaps plus the angular gap, folded into one weighted score. Equals allows a
 * small tolerance on direction only, and CheckValidity applies range checks.
 */
using Obviria.Core;
using System;
using System.Diagnostics;
using System.Resources;

namespace ReefExplorer
{
    [DebuggerDisplay("{ToDebugString()}")]
    public struct SwellDefinition : IEquatable<SwellDefinition>
    {
        float _Height;
        float _Period;
        Angle _Direction;
        float _Spreading;
        float _MagnetCoef;

        public float Height { get { return _Height; } }
        public float Period { get { return _Period; } }
        public Angle Direction { get { return _Direction; } }
        public float MagnetCoef { get { return _MagnetCoef; } }
        public float Spreading { get { return _Spreading; } }

        public string ToDebugString()
        {
            // An Empty direction prints "-" because Degree throws on Empty.
            var dirStr = this.Direction.IsEmpty ? "-" : $"{Direction.Degree:0.0}";
            var str = String.Format("hs={0:0.0}m p={1:0.0}s dir={2}°", this.Height, this.Period, dirStr);
            if (this.Spreading != 0)
                str += String.Format(" spr={0}°", this.Spreading);
            if (this.MagnetCoef != 0)
                str += String.Format(" mc={0}%", (int)(this.MagnetCoef * 100));
            return str;
        }

        public SwellDefinition DiffPercent(SwellDefinition other, out float distance)
        {
            // Default weights: 50 per unit of relative height gap, 100 per unit of relative period
            // gap, and 10 per degree of direction gap.
            return this.DiffPercent(other, 50, 100, 10, out distance);
        }

        public SwellDefinition DiffPercent(SwellDefinition other, float hsCoef, float tpCoef, float dirCoef, out float distance)
        {
            // A height of exactly 9999 on either side short-circuits: distance is 9999, and the
            // result has height and period 1 with an Empty direction.
            if (this.Height == 9999f || other.Height == 9999f)
            {
                distance = 9999f;
                return new SwellDefinition(1, 1, Angle.Empty);
            }


            // Gaps are relative to this instance, so the measure is not symmetric: 2 m against 2.5
            // m gives 0.25, while 2.5 m against 2 m gives 0.2.
            float hsDiffInPercent = Math.Abs(other.Height - this.Height) / this.Height;
            float tpDiffInPercent = Math.Abs(other.Period - this.Period) / this.Period;
            var dirDiffInDeg360 = (float)Math.Abs(other.Direction.Degree360 - this.Direction.Degree360);
            // Folds the gap onto the short arc: 350° against 10° is 340, which becomes 20.
            if (dirDiffInDeg360 > 180)
            {
                dirDiffInDeg360 -= 360;
                dirDiffInDeg360 = Math.Abs(dirDiffInDeg360);
            }
            var result = new SwellDefinition(hsDiffInPercent, tpDiffInPercent, Angle.Empty);

            // Example with the default weights: height 2→2.5, period 10→12 and direction 350°→10°
            // give 0.25·50 + 0.2·100 + 20·10 = 232.5. The returned definition carries the two
            // relative gaps in Height and Period, with spreading −1 from the three-argument
            // constructor.
            distance = hsDiffInPercent * hsCoef + tpDiffInPercent * tpCoef + dirDiffInDeg360 * dirCoef;
            return result;
        }

        /// <summary>
        /// All fields are zero with an Empty direction, the only combination IsEmpty accepts.
        /// </summary>
        static public readonly SwellDefinition Empty = new SwellDefinition(0, 0, Angle.Empty, 0, 0);
        public SwellDefinition(float height, float period, Angle direction)
        {
            this._Height = height;
            this._Period = period;
            this._Direction = direction;
            // Spreading −1 fails CheckValidity's 1-to-200 check until CloneAndSetSpreading sets a
            // value.
            this._Spreading = -1; // varie chez copernicus
            this._MagnetCoef = 0;
        }

        public SwellDefinition(float height, float period, Angle direction, float spreading, float magnetCoef)
        {
            this._Height = height;
            this._Period = period;
            this._Direction = direction;
            this._Spreading = spreading; // varie chez copernicus
            this._MagnetCoef = magnetCoef;
        }

        public static SwellDefinition SetDirection(SwellDefinition swell, Angle swellDirection)
        {
            // The object initializer starts from a default struct and overwrites all five fields,
            // so the result matches CloneAndSetDirection.
            return new SwellDefinition
            {
                _Height = swell.Height,
                _Period = swell.Period,
                _Direction = swellDirection,
                _Spreading = swell.Spreading,
                _MagnetCoef = swell.MagnetCoef

            };
        }

        public static SwellDefinition SetPeriod(SwellDefinition swell, float period)
        {
            SwellDefinition def = new SwellDefinition(swell.Height,
                period,
                swell.Direction,
                swell.Spreading,
                swell.MagnetCoef);
            return def;
        }

        public SwellDefinition CloneAndSetPeriod(float swellPeriod)
        {
            return new SwellDefinition(this.Height, swellPeriod, this.Direction, this.Spreading, this.MagnetCoef);
        }

        public SwellDefinition CloneAndSetHeight(float swellHeight)
        {
            return new SwellDefinition(swellHeight, this.Period, this.Direction, this.Spreading, this.MagnetCoef);
        }

        public SwellDefinition CloneAndSetDirection(Angle direction)
        {
            return new SwellDefinition(this.Height, this.Period, direction, this.Spreading, this.MagnetCoef);
        }

        public SwellDefinition CloneAndSetSpreading(float spreading)
        {
            return new SwellDefinition(this.Height, this.Period, this.Direction, spreading, this.MagnetCoef);
        }

        public SwellDefinition CloneAndSetMagnetCoef(float magnetCoef)
        {
            return new SwellDefinition(this.Height, this.Period, this.Direction, this.Spreading, magnetCoef);
        }

        public SwellDefinition CloneAndSetHeightAndDirection(float swellHeight, Angle direction)
        {
            return new SwellDefinition(swellHeight, this.Period, direction, this.Spreading, this.MagnetCoef);
        }

        public override int GetHashCode()
        {
            // Direction contributes its Degree in (−180, 180], or 0 when Empty, and the weighted
            // sum is truncated to int.
            return (int)(this.Height * 23 + this.Period * 43 + (this.Direction.IsEmpty ? 0 : this.Direction.Degree) * 2321 + Spreading * 23+ MagnetCoef * 5134);
        }

        public override bool Equals(object obj)
        {
            return obj is SwellDefinition && this.Equals((SwellDefinition)obj);
        }

        public bool Equals(SwellDefinition other)
        {
            if (this.Height != other.Height)
                return false;
            if (this.Period != other.Period)
                return false;
            // Directions match within 0.0001 rad, while the other fields must be exactly equal.
            // Two Empty directions hold the same marker radians and so compare equal.
            if (Math.Abs(this.Direction.AngleRad - other.Direction.AngleRad) > 0.0001)
                return false;
            if (Spreading != other.Spreading)
                return false;
            if (MagnetCoef != other.MagnetCoef)
                return false;
            return true;
        }

        public static bool operator == (SwellDefinition left, SwellDefinition right)
        {
            return left.Equals(right);
        }

        public static bool operator != (SwellDefinition left, SwellDefinition right)
        {
            return !left.Equals(right);
        }

        public bool IsEmpty
        {
            get
            {
                // A definition made by the three-argument constructor with zero values is not
                // empty, because its spreading is −1.
                return (this.Height == 0 && Direction.IsEmpty && this.Period == 0 && Spreading == 0 && MagnetCoef == 0);
            }
        }

        public bool CheckValidity(out string error)
        {
            error = null;
            // Each failing check overwrites error, so when several fail, the message from the last
            // one in the order spreading, height, period, direction is returned. Valid ranges are
            // spreading 1 to 200 and height and period above 0 up to 30.
            if (this.Spreading < 1 || this.Spreading > 200)
                error = "BOUNDSPEC : bad directional spreading";
            if (this.Height <= 0 || this.Height > 30)
                error = "BOUNDSPEC : bad swell Height";
            if (this.Period <= 0 || this.Period > 30)
                error = "BOUNDSPEC : bad swell period";
            if (Direction.IsEmpty)
                error = "BOUNDSPEC : bad swell direction";
            return error == null;
        }

    }
}
