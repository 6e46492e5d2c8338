using System.Diagnostics.Tracing;

namespace JalraLia.NET.Common.Utils.Tracing
{
    /// <summary>
    /// A version of the DSETracer that supports the 
    /// EventSource definitions.
    /// </summary>
    public class DSETWTracer : EventSource
    {
        /// <summary>
        /// Traces the DSE operation.
        /// </summary>
        /// <param name="message">A message to identify what is happening in DSE. No 
        /// PII or user created content is allowed in this message.</param>
        public void Trace(string message)
        {
            // EventSource requires the id passed to WriteEvent to match the id it assigns to this
            // method, so keep Events.OperationOccured in step with Trace.
            WriteEvent((int)Events.OperationOccured, message);
        }
    }
}
