/*
 * Named dictionary type with string keys and string values and no added behaviour.
 */
using System;
using System.Collections.Generic;

namespace JalraLia.NET.Common.Utils.GenericInheritance
{
    public class StringObjectDictionary : Dictionary<String , String> { }
}
