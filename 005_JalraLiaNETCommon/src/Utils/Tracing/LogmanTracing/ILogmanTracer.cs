using System;

namespace JalraLia.NET.Common.Utils.Tracing.LogmanTracing
{
    /// <summary>
    /// An ETW event source that an application traces through; a logman session enables its Guid
    /// to record the events.
    /// </summary>
    public interface ILogmanTracer
    {
        void Trace(string message);

        Guid Guid { get; }
    }
}
