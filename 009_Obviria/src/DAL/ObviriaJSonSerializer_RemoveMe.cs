/*
 * Deserializes JSON with a converter that rebuilds LatLon values from their Latitude and Longitude
 * properties through LatLon.FromLatLonDegree. JsonCreationConverter is a generic read-only base:
 * it loads the JSON object, lets a subclass create the instance and then has the serializer
 * populate that instance. Writing through these converters is disabled.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Obviria.Core;

namespace Obviria.DAL
{
    public static class ObviriaJSonSerializer_RemoveMe
    {
        public static T Deserialize<T>(string json)
        {
            // The converter is supplied only for this call, so only this entry point rebuilds
            // LatLon values this way.
            return JsonConvert.DeserializeObject<T>(json, new LatLonConverter()); ;
        }
    }

    internal class LatLonConverter : JsonCreationConverter<LatLon>
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        protected override LatLon Create(Type objectType, JObject jObject)
        {
            // A missing Latitude or Longitude property makes the indexer return null, and this
            // line then throws.
            double latitude = jObject["Latitude"].ToObject<double>();
            double longitude = jObject["Longitude"].ToObject<double>();
            return LatLon.FromLatLonDegree(latitude, longitude);
        }
    }

    // />>>>>>>>>>>>>>>>>>>>>>>>> ANNEXE

    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jObject);

        public override bool CanConvert(Type objectType)
        {
            // Matches T and any type derived from it.
            return typeof(T).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// With CanWrite false the serializer does not call WriteJson, so the NotSupportedException
        /// there is not reached through normal serialization.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        /// <summary>
        /// Populate runs after Create, so JSON properties that map to writable members of T are
        /// assigned again on top of what Create set.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Load JObject from stream
            JObject jObject = JObject.Load(reader);

            // Create target object based on JObject
            T target = Create(objectType, jObject);

            // Populate the object properties
            serializer.Populate(jObject.CreateReader(), target);

            return target;
        }
    }



}
