/*
 * Holds a span of hours within one day as float start and end hours. A default, all-zero value
 * counts as empty and stands for the whole day. The With methods go through the constructor, so
 * every changed value is checked again.
 */
using System;

namespace Obviria.Core
{
    public struct HourMinMax
    {
        public float StartHour;
        public float EndHour;

        /// <summary>
        /// Left at its default, so both hours are zero; the constructor rejects that pair, so only
        /// default values are empty.
        /// </summary>
        public static readonly HourMinMax Empty;

        public TimeSpan Duration
        {
            get
            {
                if (IsEmpty)
                {
                    return TimeSpan.FromDays(1);
                }
                // For example, hours 8 to 17.5 give 9.5 hours, or 34,200,000 milliseconds.
                return TimeSpan.FromMilliseconds((double)((this.EndHour - this.StartHour) * 60f * 60f * 1000f));
            }
        }

        public HourMinMax HandleEmptyness()
        {
            if (IsEmpty)
            {
                return new HourMinMax(0, 24);
            }
            return this;
        }

        /// <summary>
        /// Requires 0 &lt;= start &lt; end &lt;= 24 and throws otherwise.
        /// </summary>
        public HourMinMax(float startHour, float endHour)
        {
            if (endHour <= startHour)
            {
                throw new Exception();
            }
            if (startHour < 0f)
            {
                throw new Exception();
            }
            if (endHour > 24f)
            {
                throw new Exception();
            }
            this.StartHour = startHour;
            this.EndHour = endHour;
        }

        public HourMinMax WithNewStartHour(double startHour)
        {
            return new HourMinMax((float)startHour, EndHour);
        }

        public HourMinMax WithNewEndHour(double endHour)
        {
            return new HourMinMax(StartHour, (float)endHour);
        }

        public bool IsEmpty => StartHour == 0 && EndHour == 0;
    }

}
