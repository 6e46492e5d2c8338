namespace JalraLia.NET.Common.Utils.Tracing
{
    /// <summary>
    /// Event ids of the ETW tracers. EventSource numbers its event methods from 1 in declaration
    /// order, and Trace is the only one, so OperationOccured is 1.
    /// </summary>
    public enum Events
    {
        OperationOccured = 1
    }
}
