using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json.Serialization;

namespace Obviria.Core
{
    /// <summary>
    /// Writes unit-value types through their one canonical member (LatLon as Latitude and
    /// Longitude, Angle as AngleRad, ...), drops read-only properties, members marked
    /// MelnerioJSonIgnore and the (type name, member name) pairs of the exclude list.
    /// </summary>
    public class DynamicContractResolver2000 : DefaultContractResolver
    {
        private static readonly Dictionary<string, string[]> CanonicalMembers = new Dictionary<string, string[]>
        {
            { "Angle", new[] { "AngleRad" } },
            { "Distance", new[] { "DistanceMeter" } },
            { "Percent", new[] { "Percent01" } },
            { "Position", new[] { "X", "Y" } },
            { "LatLon", new[] { "Latitude", "Longitude" } },
            { "Speed", new[] { "SpeedKmH" } },
            { "WindSpeed", new[] { "MeterPerSecond" } },
            { "TimeZoneInfo", new[] { "Id" } },
        };

        private List<(string, string)> _PropertiesToExclude;

        public DynamicContractResolver2000(List<(string, string)> propertiesToExclude = null)
        {
            _PropertiesToExclude = propertiesToExclude;
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            IEnumerable<MemberInfo> members;
            string[] canonical;
            if (CanonicalMembers.TryGetValue(objectType.Name, out canonical))
            {
                // Private members are listed too, so a private backing member can be chosen.
                BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                members = objectType.GetProperties(flags).Cast<MemberInfo>().Union(objectType.GetFields(flags))
                    .Where(m => canonical.Contains(m.Name));
            }
            else
            {
                members = base.GetSerializableMembers(objectType);
            }

            if (_PropertiesToExclude != null)
            {
                members = members.Where(m => !_PropertiesToExclude.Contains((objectType.Name, m.Name)));
            }

            return members.Where(m => !m.IsDefined(typeof(MelnerioJSonIgnoreAttribute), true))
                          .Where(m => !(m is PropertyInfo) || ((PropertyInfo)m).CanWrite)
                          .ToList();
        }
    }
}
