/*
 * Holds a fixed time range built from a start and either an end or a duration. It can test whether
 * it contains another range and format itself through DateTimeFormatter.
 */
using System;
using System.Linq;

namespace Obviria.Core
{
	[System.Diagnostics.DebuggerDisplay("{Min} {Max}")]
	public class DateMinMax
	{

		public DateTime Min { get; }
		public DateTime Max { get; }

		public DateMinMax(DateTime min, DateTime max)
		{
			this.Min = min;
			this.Max = max;
		}
		public DateMinMax(DateTime min, TimeSpan duration)
		{
			this.Min = min;
			this.Max = min + duration;
		}
		public TimeSpan Duration
		{
			get
			{
				return Max - Min;
			}
		}
		/// <summary>
		/// Both bounds are inclusive, so a range contains itself, and a null range is never
		/// contained.
		/// </summary>
		public bool Contains(DateMinMax other)
	    {
		    if (other == null)
		    {
			    return false;
		    }
		    if (this.Min <= other.Min && this.Max >= other.Max)
		    {
			    return true;
		    }
		    return false;
	    }

		public string FormatteForHuman()
		{
			return $"[{DateTimeFormatter.FormatteForHuman(this.Min, false, true)}>{DateTimeFormatter.FormatteForHuman(this.Duration)}]";
		}
	}
}
