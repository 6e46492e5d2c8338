using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// A string map passed as one string between the client, the services and the tray agent: a
    /// JSON object of keys and values. A value may itself be a map, given either as an object or
    /// as its serialized string; GetValue returns it as a string for another LoadMap.
    /// </summary>
    public class SerializableMap
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>
        /// Replaces the content with the map in serialized. Null, empty or malformed text leaves
        /// the map empty and returns false.
        /// </summary>
        public bool LoadMap(string serialized)
        {
            _values.Clear();
            if (string.IsNullOrEmpty(serialized))
                return false;
            JObject map;
            try
            {
                map = JObject.Parse(serialized);
            }
            catch (JsonException)
            {
                return false;
            }
            foreach (var pair in map)
            {
                JToken value = pair.Value;
                _values[pair.Key] = value.Type == JTokenType.Null ? null
                    : value.Type == JTokenType.Object || value.Type == JTokenType.Array ? value.ToString(Formatting.None)
                    : value.ToString();
            }
            return true;
        }

        /// <summary>
        /// Gives the value stored under key; an absent key gives null and false.
        /// </summary>
        public bool GetValue(string key, out string value)
        {
            if (_values.TryGetValue(key, out value))
                return true;
            value = null;
            return false;
        }
    }
}
