/*
 * Serializes with Newtonsoft.Json; DateParseHandling.None keeps date-like JSON strings as strings
 * instead of DateTime values. Deserialize failures surface as System.Text.Json.JsonException
 * wrapping the Newtonsoft exception.
 */
using System;
using Newtonsoft.Json;

namespace Sysavan.Core.Json
{
    public class JsonService : IJsonService
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None
        };

        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, _settings);
        }

        public T Deserialize<T>(string json)
        {
            // The generic overload routes through the Type overload, so it shares the same
            // exception mapping.
            return (T)Deserialize(json, typeof(T));
        }

        public object Deserialize(string json, Type type)
        {
            try
            {
                return JsonConvert.DeserializeObject(json, type, _settings);
            }
            catch (JsonException e)
            {
                throw new System.Text.Json.JsonException(e.Message, e);
            }
        }
    }
}
