using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace IxlaVex.Utils
{
    /// <summary>
    /// JSON of [DataContract] classes.
    /// </summary>
    internal static class JsonSerializer
    {
        /// <summary>
        /// Reads the text as UTF-8. A null json throws before any parsing.
        /// </summary>
        public static object Deserialize(string json, Type type)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return new DataContractJsonSerializer(type).ReadObject(stream);
            }
        }

        /// <summary>
        /// Uses the runtime type of value, so a null value throws. The output is decoded back as
        /// UTF-8.
        /// </summary>
        public static string Serialize(object value)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(value.GetType()).WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
