/*
 * Wraps a TimeZoneInfo looked up by id through IanaAndTimeZones and forwards offset and conversion
 * calls to it. The one-id constructor logs a failed lookup and leaves the instance with no zone.
 * The two-id constructor tries the second id only when the first fails, and throws if neither
 * resolves. Eight shared instances are created once in the static constructor and returned by the
 * static properties.
 */
using System;
using System.Diagnostics;
using Obviria.Core.Data;

namespace Obviria.Core
{
    [DebuggerDisplay("{ToDebugString()}")]
    public class SuperTimeZone
    {
        public string Id { get; private set; }

        public TimeZoneInfo TimeZoneInfo { get; private set; }

        /// <summary>
        /// On a failed lookup, Id and TimeZoneInfo stay null, and later offset and conversion calls
        /// on this instance fail.
        /// </summary>
        public SuperTimeZone(string id)
        {
            try
            {
                TimeZoneInfo = IanaAndTimeZones.Get(id);
                Id = id;
            }
            catch (Exception ex)
            {
                Data.Logger.Error(ex, ".ctor");
            }
        }

        /// <summary>
        /// Id records whichever id resolved; a null or empty id is skipped rather than looked up.
        /// </summary>
        public SuperTimeZone(string id1, string id2)
        {
            if (string.IsNullOrEmpty(id1) == false)
            {
                try
                {
                    TimeZoneInfo = IanaAndTimeZones.Get(id1);
                    Id = id1;
                }
                catch (Exception ex)
                {
                    Data.Logger.Error(ex, ".ctor");
                }
            }
            if (TimeZoneInfo == null && (string.IsNullOrEmpty(id2) == false))
            {
                try
                {
                    TimeZoneInfo = IanaAndTimeZones.Get(id2);
                    Id = id2;
                }
                catch (Exception ex)
                {
                    Data.Logger.Error(ex, ".ctor");
                }
            }

            if (TimeZoneInfo == null)
            {
                throw new Exception("SuperTimeZone could not be created from id1=" + id1 + " and id2=" + id2);
            }
        }

        /// <summary>
        /// Both offset methods give the same result; a date of Unspecified kind is read as a time
        /// in this zone.
        /// </summary>
        public TimeSpan GetUtcShift(DateTime date)
        {
            return TimeZoneInfo.GetUtcOffset(date);
        }

        public string StandardName { get { return TimeZoneInfo.StandardName; } }

        public TimeSpan GetUtcOffset(DateTime date)
        {
            return TimeZoneInfo.GetUtcOffset(date);
        }

        /// <summary>
        /// TimeZoneInfo.ConvertTime treats an Unspecified-kind date as machine local time, unlike
        /// ConvertToUtc, which reads it in this zone.
        /// </summary>
        public DateTime Convert(DateTime date)
        {
            return TimeZoneInfo.ConvertTime(date, TimeZoneInfo);
        }

        public DateTime ConvertFromUtc(DateTime date)
        {
            // A non-UTC input stops an attached debugger here but is still converted; TimeZoneInfo
            // reads an Unspecified kind as UTC and rejects a Local one.
            if (date.Kind != DateTimeKind.Utc && Debugger.IsAttached)
            {
                Debugger.Break();
            }
            return TimeZoneInfo.ConvertTimeFromUtc(date, TimeZoneInfo);
        }

        public DateTime ConvertToUtc(DateTime date)
        {
            // The date is read as wall-clock time in this zone; TimeZoneInfo throws for a time
            // inside a skipped local hour or for a Kind that does not match the zone.
            return TimeZoneInfo.ConvertTimeToUtc(date, TimeZoneInfo);
        }

        public string ToSerializedString()
        {
            return TimeZoneInfo.ToSerializedString();
        }

        /// <summary>
        /// Shared instances. SuperDate compares zones by reference, so dates built on the same
        /// property compare equal, while a new SuperTimeZone with the same id does not.
        /// </summary>
        private static SuperTimeZone _Paris;
        private static SuperTimeZone _Azerbaijan;
        private static SuperTimeZone _Acores;
        private static SuperTimeZone _Hawaii;
        private static SuperTimeZone _Brisbane;
        private static SuperTimeZone _SanFrancisco;
        private static SuperTimeZone _Utc;
        private static SuperTimeZone _Local;

        public static SuperTimeZone Utc { get { return _Utc; } }
        public static SuperTimeZone Paris { get { return _Paris; } }
        public static SuperTimeZone Azerbaijan { get { return _Azerbaijan; } }
        public static SuperTimeZone Acores { get { return _Acores; } }
        public static SuperTimeZone Hawaii { get { return _Hawaii; } }
        public static SuperTimeZone Brisbane { get { return _Brisbane; } }
        public static SuperTimeZone SanFrancisco { get { return _SanFrancisco; } }
        public static SuperTimeZone Local { get { return _Local; } }

        /// <summary>
        /// Runs once before first use. A failed lookup here only logs, leaving that property with a
        /// zone-less instance rather than null.
        /// </summary>
        static SuperTimeZone()
        {
            _Paris = new SuperTimeZone("Romance Standard Time");
            _Azerbaijan = new SuperTimeZone("Azerbaijan Standard Time");
            _Acores = new SuperTimeZone("Azores Standard Time");
            _Hawaii = new SuperTimeZone("Hawaiian Standard Time");
            _Brisbane = new SuperTimeZone("E. Australia Standard Time");
            _SanFrancisco = new SuperTimeZone("Pacific Standard Time");
            _Utc = new SuperTimeZone("UTC"); // c'est nécessaire notamment pour les new DateTime(UTC);
            _Local = new SuperTimeZone("Local");
        }

        public string ToDebugString()
        {
            return TimeZoneInfo.Id;
        }
    }
}
