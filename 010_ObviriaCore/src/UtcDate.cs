/*
 * Holds a point in time as a raw tick count that callers treat as UTC, with tick 0 as the Empty
 * value. Values come from date parts, a DateTime, the current UTC clock or a Windows file time.
 * They go back out as a UTC-kind DateTime or a file time, and arithmetic works directly on the
 * ticks.
 */
namespace Obviria.Core
{
    public struct UtcDate
    {
        /// <summary>
        /// The parts are taken as given and only their ticks are stored; no time zone conversion
        /// happens.
        /// </summary>
        public UtcDate(int year, int month, int day, int hour, int minute, int second, int millisecond)
        {
            System.DateTime d = new System.DateTime(year, month, day, hour, minute, second, millisecond);
            _Tick = d.Ticks;
        }

        public UtcDate(int year, int month, int day, int hour, int minute, int second)
        {
            System.DateTime d = new System.DateTime(year, month, day, hour, minute, second);
            _Tick = d.Ticks;
        }

        public UtcDate(System.DateTime date)
        {
            // A non-UTC DateTime pauses an attached debugger, but its ticks are still stored
            // unchanged, without conversion to UTC.
            if (date.Kind != System.DateTimeKind.Utc && System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }
            _Tick = date.Ticks;
        }

        UtcDate(long ticks)
        {
            _Tick = ticks;
        }

        public static UtcDate Now
        {
            get { return new UtcDate(System.DateTime.UtcNow); }
        }

        long _Tick;
        public static UtcDate Empty = new UtcDate(0);

        System.DateTime Date
        {
            get { return new System.DateTime(_Tick); }
        }

        int Year
        {
            get { return this.Date.Year; }
        }

        int Month
        {
            get { return this.Date.Month; }
        }

        int Day
        {
            get { return this.Date.Day; }
        }

        int Hour
        {
            get { return this.Date.Hour; }
        }

        int Minute
        {
            get { return this.Date.Minute; }
        }

        int Second
        {
            get { return this.Date.Second; }
        }

        int Millisecond
        {
            get { return this.Date.Millisecond; }
        }

        private const int MillisPerSecond = 1000;
        private const int MillisPerMinute = 60 * MillisPerSecond;
        private const int MillisPerHour = 60 * MillisPerMinute;
        private const int MillisPerDay = 24 * MillisPerHour;


        /// <summary>
        /// Adds ticks directly. The sum is not range-checked here, so a result outside DateTime's
        /// range only fails once it is turned back into a DateTime.
        /// </summary>
        public UtcDate Add(System.TimeSpan value)
        {
            long newTicks = this._Tick + value.Ticks;
            return new UtcDate(newTicks);
        }

        public UtcDate AddDays(int nbDays)
        {
            return this.Add(new System.TimeSpan(nbDays, 0, 0, 0));
        }

        internal System.DateTime ToDateTime()
        {
            return new System.DateTime(_Tick, System.DateTimeKind.Utc);
        }

        public bool IsEmpty
        {
            get { return _Tick == 0; }
        }

        /// <summary>
        /// A file time of 0 maps to Empty rather than to the file-time epoch.
        /// </summary>
        public static UtcDate FromFileTimeUtc(long fileTimeUtc)
        {
            if (fileTimeUtc == 0)
            {
                return new UtcDate(0);
            }

            System.DateTime v = System.DateTime.FromFileTimeUtc(fileTimeUtc);

            return new UtcDate(v);
        }

        /// <summary>
        /// Goes through a UTC DateTime. Empty lies before the file-time epoch, and for such values
        /// DateTime.ToFileTimeUtc throws ArgumentOutOfRangeException.
        /// </summary>
        public long ToFileTimeUtc()
        {
            return this.ToDateTime().ToFileTimeUtc();
        }
    }

}
