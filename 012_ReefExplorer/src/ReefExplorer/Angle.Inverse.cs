/*
 * Represents an arc of headings that runs from AngleMin up to AngleMax in increasing degrees, and
 * wraps past ±180° when AngleMax is numerically smaller. Middle, Contains and ToDebugString first
 * unwrap AngleMax by adding 360, and only then compare or average. A range is Empty when either
 * bound is Empty.
 */
using System;
using System.Diagnostics;

namespace ReefExplorer
{
    [DebuggerDisplay("{ToDebugString()}")]
    public struct AngleMinMax
    {
        public static readonly AngleMinMax Empty = new AngleMinMax { AngleMin = Angle.Empty, AngleMax = Angle.Empty};

        public Angle AngleMin;
        public Angle AngleMax;

        public bool IsEmpty
        {
            get
            {
                return this.AngleMax.IsEmpty || this.AngleMin.IsEmpty;
            }
        }

        public Angle Middle
        {
            get
            {
                if (this.IsEmpty)
                    return Angle.Empty;
                // Example: with min 170° and max −170° (stored as −170), max becomes 190, so the
                // middle is 180°.
                var max = AngleMax.Degree;
                if (max < AngleMin.Degree)
                    max += 360;
                return Angle.FromDeg((AngleMin.Degree + max) / 2);
            }
        }

        public AngleMinMax(Angle min, Angle max)
        {
            this.AngleMin = min;
            this.AngleMax = max;
        }

        public bool Contains(Angle angle)
        {
            if (this.IsEmpty)
                return false;
            var max = AngleMax.Degree;
            if (max < AngleMin.Degree)
                max += 360;
            var angleChecked = angle.Degree;
            if (angleChecked < AngleMin.Degree)
                angleChecked += 360;
            // This is a half-open test: the min bound counts as inside and max does not. With min
            // 170° and max 190°, an angle of −175° is lifted to 185° and is contained.
            if (angleChecked >= AngleMin.Degree && angleChecked < max)
                return true;
            return false;
        }

        public double DeltaAngleDeg
        {
            get
            {
                if (this.IsEmpty)
                    return 0;
                // Degree360 puts both ends in [0, 360). Min −10° (read as 350) and max 10° give 10
                // − 350 + 360 = 20°, and equal bounds give 0.
                var result = AngleMax.Degree360 - AngleMin.Degree360;
                if (result < 0)
                    result += 360;
                if (result > 360)
                    result -= 360;
                return result;
            }
        }

        public string ToDebugString()
        {
            var min = AngleMin.Degree;
            var max = AngleMax.Degree;
            if (max < AngleMin.Degree)
                max += 360;
            return String.Format("[{0:0.0}°,{1:0.0}°] |d|={2:0.0}°", min, max, this.DeltaAngleDeg);
        }
    }


}
