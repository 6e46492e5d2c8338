namespace JalraLia.NET.Common.Utils.Tracing.LogmanTracing
{
    /// <summary>
    /// An ETW event source that an application traces through.
    /// </summary>
    public interface ILogmanTracer
    {
        void Trace(string message);
    }
}
