/*
 * Wraps Newtonsoft.Json with fixed settings. Serialize writes indented JSON and leaves out members
 * at their default value. Deserialize always registers LatLonConverter ahead of any extra
 * converters. The preload methods run a throwaway deserialization of T and report only whether it
 * succeeded. JsonCreationConverter lets a subclass build the instance from the raw JSON object
 * before the default serializer fills in its properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.IO;

namespace Obviria.Core
{
    public static class ObviriaJSonSerializer
    {
        public static bool PreloadDeserializerMinimal<T>()
        {
            // Any exception, including one from a T that cannot be read from an empty object,
            // makes the method return false.
            try
            {
                string emptyJson = @"{}";

                Deserialize<T>(emptyJson);
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool PreloadDeserializer<T>(string assemblyName, string fileName)
        {
            try
            {
                // Picks the first loaded assembly with this simple name; if none is loaded, the
                // resource lookup on null throws and the method returns false. The resource name
                // is the assembly name and the file name joined with a dot.
                System.Reflection.Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name == assemblyName).FirstOrDefault();

                string resourceName = assemblyName + "." + fileName;

                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        string result = reader.ReadToEnd();

                        Deserialize<T>(result);
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static string Serialize<T>(T obj, List<(string, string)> excludeList = null, bool ignoreNulls = false)
        {
            string text;

            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.ContractResolver = new DynamicContractResolver2000(excludeList);
                // Members equal to their type's default, such as 0, false or null, are left out of
                // the output.
                settings.DefaultValueHandling = DefaultValueHandling.Ignore;
                if (ignoreNulls)
                {
                    settings.NullValueHandling = NullValueHandling.Ignore;
                }

                text = Newtonsoft.Json.JsonConvert.SerializeObject(obj, Formatting.Indented, settings);
            }
            catch
            {
                // Any serialization failure yields null instead of an exception.
                text = null;
            }

            return text;
        }

        /// <summary>
        /// LatLonConverter is always first. Each extra argument is cast to JsonConverter, so any
        /// other object throws InvalidCastException, and a null or empty converters array adds
        /// nothing.
        /// </summary>
        public static T Deserialize<T>(string json, params object[] converters)
        {
            List<Newtonsoft.Json.JsonConverter> convList = new List<JsonConverter>();
            convList.Add(new LatLonConverter());

            if (converters != null && converters.Length > 0)
            {
                foreach (object converter in converters)
                {
                    convList.Add((Newtonsoft.Json.JsonConverter)converter);
                }
            }

            return JsonConvert.DeserializeObject<T>(json, convList.ToArray());
        }
    }

    public class MelnerioJSonIgnoreAttribute : Attribute { }
    public class MelnerioJSonAttribute : Attribute { }
    public class MelnerioJSonOnlyFIDAttribute : Attribute { }

    public class LatLonConverter : JsonCreationConverter<LatLon>
    {
        /// <summary>
        /// Not called for writing, since the base class reports CanWrite as false.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }


        protected override LatLon Create(Type objectType, JObject jObject)
        {
            // Both keys are taken as degrees. A missing key reads as 0, as Serialize leaves out a
            // member equal to 0.
            double latitude = jObject["Latitude"]?.ToObject<double>() ?? 0;
            double longitude = jObject["Longitude"]?.ToObject<double>() ?? 0;
            return LatLon.FromLatLonDegree(latitude, longitude);
        }
    }

    class TimeZoneInfoConverter : JsonCreationConverter<TimeZoneInfo>
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Looks up the time zone named by the "Id" member on this machine. An unknown id makes
        /// FindSystemTimeZoneById throw, and a missing member fails on the null token.
        /// </summary>
        protected override TimeZoneInfo Create(Type objectType, JObject jObject)
        {
            string id = jObject["Id"].ToObject<string>();
            return TimeZoneInfo.FindSystemTimeZoneById(id);
        }
    }

    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jObject);

        /// <summary>
        /// Accepts T and every type assignable to it.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override bool CanWrite { get { return false; } }

        /// <summary>
        /// Loads the whole JSON object once, so Create can inspect it and Populate can then read it
        /// again through a fresh reader.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);

            // Create strongly typed instance on which to apply the values from json data
            T target = this.Create(objectType, jObject);

            // Populate the properties of the object from json data, using the default serializer
            serializer.Populate(jObject.CreateReader(), target);

            return target;
        }
    }
}
