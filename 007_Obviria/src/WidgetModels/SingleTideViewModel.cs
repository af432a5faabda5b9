/*
 * Holds display strings and dates for high and low tides plus two coefficients. "-" and
 * DateTime.MinValue are the values shown when nothing is known. The debugger shows the one-line
 * summary from ToDebugString.
 */
using Obviria.Core;
using System;

namespace Obviria.WidgetModels
{
    [System.Diagnostics.DebuggerDisplay("{ToDebugString()}")]
    [Obviria.Core.Preserve(AllMembers = true)]
    public class SingleTideViewModel
    {
        /// <summary>
        /// The placeholders let a view bind before data arrives without null checks: text reads "-"
        /// and dates read MinValue.
        /// </summary>
        public SingleTideViewModel()
        {
            HighTide1 = "-";
            HighTide2 = "-";
            LowTide1 = "-";
            LowTide2 = "-";
            DateHighTide1 = DateTime.MinValue;
            DateHighTide2 = DateTime.MinValue;
            DateLowTide1 = DateTime.MinValue;
            DateLowTide2 = DateTime.MinValue;
            Coefficient = "-";
            Coefficient2 = "-";
        }
        public string HighTide1
        {
            get;
            set;
        }
        public string HighTide2
        {
            get;
            set;
        }
        public string LowTide1
        {
            get;
            set;
        }
        public string LowTide2
        {
            get;
            set;
        }

        public DateTime DateHighTide1
        {
            get;
            set;
        }

        public DateTime DateHighTide2
        {
            get;
            set;
        }

        public DateTime DateLowTide1
        {
            get;
            set;
        }

        public DateTime DateLowTide2
        {
            get;
            set;
        }

        public string Coefficient
        {
            get;
            set;
        }

        public string Coefficient2
        {
            get;
            set;
        }
        public string ToDebugString()
        {
			// Dates are left out, so two entries with equal strings but different dates look the
			// same in the debugger.
			return $"High1:{HighTide1} Low1:{LowTide1} High2:{HighTide2} Low2:{LowTide2} Coef1:{Coefficient} Coef2:{Coefficient2}";
        }
    }
}
