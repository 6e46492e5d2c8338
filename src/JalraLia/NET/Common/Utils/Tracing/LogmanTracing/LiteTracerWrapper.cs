using System.Diagnostics.Tracing;
using JalraLia.NET.Common.Utils.Tracing;

namespace JalraLia.NET.Common.Utils.Tracing.LogmanTracing
{
    /// <summary>
    /// A version of the lite tracer that supports the 
    /// EventSource definitions.
    /// </summary>
    public class LiteETWTracer : EventSource
    {
        /// <summary>
        /// Traces the lite operation.
        /// </summary>
        /// <param name="message">A message to identify what is happening in lite. No 
        /// PII or user created content is allowed in this message.</param>
        public void Trace(string message)
        {
            // The id passed to WriteEvent must match the id EventSource assigns to Trace here, as
            // in DSETWTracer.
            WriteEvent((int)Events.OperationOccured, message);
        }
    }

    /// <summary>
    /// Wraps the LiteETWTracer as an ILogmanTracer.
    /// </summary>
    public class LiteETWTracerWrapper : ILogmanTracer
    {
        private LiteETWTracer tracer;

        public LiteETWTracerWrapper()
        {
            // Each wrapper owns a separate event source instance.
            this.tracer = new LiteETWTracer();
        }

        /// <summary>
        /// Traces the lite operation.
        /// </summary>
        /// <param name="message">A message to identify what is happening in lite. No 
        /// PII or user created content is allowed in this message.</param>
        public void Trace(string message)
        {
            this.tracer.Trace(message);
        }

        /// <summary>
        /// The provider id is derived from the LiteETWTracer class name, so it differs from
        /// DSETWTracer's. A session must enable this id to receive lite events.
        /// </summary>
        public System.Guid Guid { get { return this.tracer.Guid; } }
    }
}
