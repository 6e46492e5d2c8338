using JalraLia.NET.Common.Utils.Tracing;

namespace JalraLia.NET.Common.Utils.Tracing.LogmanTracing
{
    /// <summary>
    /// Wraps the DSETWTracer as an ILogmanTracer.
    /// </summary>
    public class DSETWTracerWrapper : ILogmanTracer
    {
        private DSETWTracer tracer;

        public DSETWTracerWrapper()
        {
            // Each wrapper owns a separate event source instance.
            this.tracer = new DSETWTracer();
        }

        /// <summary>
        /// Traces the DSE operation.
        /// </summary>
        /// <param name="message">A message to identify what is happening in DSE. No 
        /// PII or user created content is allowed in this message.</param>
        public void Trace(string message)
        {
            this.tracer.Trace(message);
        }

        /// <summary>
        /// With no EventSource attribute, the provider id is derived from the class name. It is the
        /// id a trace session enables to receive these events.
        /// </summary>
        public System.Guid Guid { get { return this.tracer.Guid; } }
    }
}
