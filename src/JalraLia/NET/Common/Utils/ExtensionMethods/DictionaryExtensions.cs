/*
 * Looks up a dictionary key, optionally creating and storing a default-constructed value when the
 * key is missing.
 */
using System;
using System.Collections.Generic;

namespace JalraLia.NET.Common.Utils.ExtensionMethods
{
    public static class DictionaryExtensions
    {
        public static TValue TryGetValueEx <TKey, TValue>(this Dictionary <TKey, TValue> dictionary, TKey key, bool createIfNotExists = false)
        {
            // Without createIfNotExists a missing key yields default(TValue); with it, a
            // reference-type TValue needs a public parameterless constructor.
            if (!dictionary.TryGetValue (key, out var value) && createIfNotExists)
            { value = (TValue) Activator.CreateInstance (typeof (TValue)); dictionary[key] = value; }

            return value;
        }
    }
}
