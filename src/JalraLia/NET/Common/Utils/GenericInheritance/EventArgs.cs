/*
 * Event-argument type carrying a single read-only value of any type, fixed at construction.
 */
using System;

namespace JalraLia.NET.Common.Utils.GenericInheritance
{
    public class EventArgs< T > : EventArgs
    {
        private readonly T mValue;
        public EventArgs ( T value ) => mValue = value;
        public T Value => mValue;
    }
}
