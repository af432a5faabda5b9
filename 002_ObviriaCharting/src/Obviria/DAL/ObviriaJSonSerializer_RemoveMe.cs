using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Obviria.Core;

namespace Obviria.DAL
{
    /// <summary>
    /// Static JSON helpers; every deserialization goes through LatLonConverter, and serialization
    /// uses DynamicContractResolver.
    /// </summary>
    public static class ObviriaJSonSerializer_RemoveMe
    {
        /// <summary>
        /// Deserializes an empty object once to warm up the serializer for T; returns false instead
        /// of throwing if T cannot be built from "{}".
        /// </summary>
        public static bool PreloadDeserializerMinimal<T>()
        {
            try
            {
                string json = "{}";
                Stopwatch sw = Stopwatch.StartNew();
                ObviriaJSonSerializer_RemoveMe.Deserialize<T>(json);
                // The elapsed time is measured but not returned or logged.
                long deserializationTimeMs = sw.ElapsedMilliseconds;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Warms up the serializer with a real embedded resource named "assemblyName.fileName" from
        /// an assembly already loaded in the current domain.
        /// </summary>
        public static bool PreloadDeserializer<T>(string assemblyName, string fileName)
        {
            try
            {
                // If no loaded assembly has this name, this is null and the next call throws; the
                // catch turns that into false.
                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name == assemblyName).FirstOrDefault();
                String resourceName = assemblyName + "." + fileName;
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        string json = reader.ReadToEnd();
                        Stopwatch sw = Stopwatch.StartNew();
                        Obviria.DAL.ObviriaJSonSerializer_RemoveMe.Deserialize<T>(json);
                        long deserializationTimeMs = sw.ElapsedMilliseconds;
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// serialize with a dynamic list of properties to exclude
        /// examples of excludeList :
        /// new List<ValueTuple<string, string>>()
        // {
        // { ("Person","Age")},
        // { ("LatLon","LatitudeRad")},
        // { ("LatLon","LongitudeRad")},
        // { ("Distance", "DistanceCentimeter")},
        // { ("Position","X")},
        // { ("Obviria.BusinessObjects.MelnerioLocation","TimeZineInfoFIX")},        
        // { ("CompassDirection","ClockWiseDirection")},        
        // { ("CompassDirection","DirectionVector")},        
        // { ("TPO","IntrinsicFrame")}        
        // };
        /// </summary>
        public static string Serialize<T>(T obj, List<ValueTuple<string, string>> excludeList = null)
        {
            // Any serialization failure is swallowed and returns null, so callers must check for
            // null rather than catch.
            try
            {
                return JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
                {
                    ContractResolver = new DynamicContractResolver(excludeList)
                });
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// deserialize
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            // The LatLon and TimeZoneInfo converters are registered here, so TimeZoneInfo values
            // are rebuilt from their id.
            return JsonConvert.DeserializeObject<T>(json, new LatLonConverter(), new TimeZoneInfoConverter());
        }
    }

    /// <summary>
    /// Converts a <see cref="LatLon"/> Degrees to a Radians.
    /// </summary>
    internal class LatLonConverter : JsonCreationConverter<Obviria.Core.LatLon>
    {

        /// <summary>
        /// Never called for writing, because the base class reports CanWrite as false.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Creates an object which will then be populated by the serializer.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="jObject">Contents of JSON object that will be deserialized.</param>
        /// <returns></returns>
        protected override Obviria.Core.LatLon Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
        {
            // Both "Latitude" and "Longitude" must be present; a missing key makes the indexer
            // return null and the conversion throws.
            double latitudeDeg = jObject["Latitude"].ToObject<double>();
            double longitudeDeg = jObject["Longitude"].ToObject<double>();
            // Builds the instance from degrees; the serializer then populates the remaining
            // properties from the same JSON.
            return LatLon.FromLatLonDegree(latitudeDeg, longitudeDeg);
        }
    }

    /// <summary>
    /// Converts a time zone id to a <see cref="System.TimeZoneInfo"/>.
    /// </summary>
    internal class TimeZoneInfoConverter : JsonCreationConverter<System.TimeZoneInfo>
    {

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Creates an object which will then be populated by the serializer.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="jObject">Contents of JSON object that will be deserialized.</param>
        /// <returns></returns>
        protected override System.TimeZoneInfo Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
        {
            // Throws if the stored id is missing or unknown on the running machine.
            string id = jObject["Id"].ToObject<string>();
            return System.TimeZoneInfo.FindSystemTimeZoneById(id);
        }
    }

    /// <summary>
    /// Creates a typed JsonConverter
    /// </summary>
    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        /// <summary>
        /// Create an instance of objectType, based properties in the JSON object
        /// </summary>
        /// <param name="objectType">type of object expected</param>
        /// <param name="jObject">
        /// contents of JSON object that will be deserialized
        /// </param>
        /// <returns></returns>
        protected abstract T Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject);

        /// <summary>
        /// Also matches subclasses of T, so derived types go through the same Create and Populate
        /// path.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        /// <summary>
        /// Reads the whole object into a JObject first, so it can be read twice: once to pick the
        /// constructor values, once to populate.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Load JObject from stream
            Newtonsoft.Json.Linq.JObject jObject = Newtonsoft.Json.Linq.JObject.Load(reader);

            // Create target object based on JObject
            T target = Create(objectType, jObject);

            // Populate the object properties
            serializer.Populate(jObject.CreateReader(), target);

            return target;
        }
    }

    /// <summary>
    /// Creates a custom serializable
    /// </summary>
    public class DynamicContractResolver : DefaultContractResolver
    {
        private List<(string, string)> _PropertiesToExclude;

        public DynamicContractResolver(List<(string, string)> propertiesToExclude = null)
        {
            _PropertiesToExclude = propertiesToExclude;
        }
        /// <summary>
        /// Returns the members written for a type: fixed unit-value types keep only one canonical
        /// member, others use the default list, then exclusions apply.
        /// </summary>
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            // Private members are listed too, so a private backing member with a matching name can
            // be chosen.
            PropertyInfo[] properties = objectType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo[] fields = objectType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            IEnumerable<MemberInfo> both = properties.Cast<MemberInfo>().Union(fields);
            List<MemberInfo> toInclude = new List<MemberInfo>();

            // Matches on the short type name only, so any type with one of these names in any
            // namespace gets the same treatment.
            switch (objectType.Name)
            {
                case "Angle":
                    toInclude = both.Where(item => item.Name == "AngleRad").ToList();
                    break;
                case "Distance":
                    toInclude = both.Where(item => item.Name == "DistanceMeter").ToList();
                    break;
                case "Percent":
                    toInclude = both.Where(item => item.Name == "Percent01").ToList();
                    break;
                case "Position":
                    toInclude = both.Where(item => item.Name == "X" || item.Name == "Y").ToList();
                    break;
                case "LatLon":
                    toInclude = both.Where(item => item.Name == "Latitude" || item.Name == "Longitude").ToList();
                    break;
                case "Speed":
                    toInclude = both.Where(item => item.Name == "SpeedKmH").ToList();
                    break;
                case "WindSpeed":
                    toInclude = both.Where(item => item.Name == "MeterPerSecond").ToList();
                    break;
                case "TimeZoneInfo":
                    toInclude = both.Where(item => item.Name == "Id").ToList();
                    break;
                default:
                    {
                        toInclude = base.GetSerializableMembers(objectType);
                        break;
                    }
            }

            if (_PropertiesToExclude != null)
            {
                foreach (var propertyToExclude in _PropertiesToExclude)
                {
                    // Compared with the short type name, so exclusions written with a namespace
                    // (such as "Obviria.BusinessObjects.MelnerioLocation") never match.
                    if (objectType.Name == propertyToExclude.Item1)
                    {
                        toInclude = toInclude.Where(member => member.Name != propertyToExclude.Item2).ToList();
                    }
                }
            }

            List<MemberInfo> result = new List<MemberInfo>();

            // Read-only properties are dropped because they could not be set back when reading,
            // except the TimeZoneInfo id, which its converter reads; fields are always kept.
            foreach (var m in toInclude)
            {
                PropertyInfo pi = m as PropertyInfo;
                if (pi == null)
                    result.Add(m);
                else if (pi.CanWrite || objectType.Name == "TimeZoneInfo")
                    result.Add(m);
            }

            return result;
        }
    }
}
