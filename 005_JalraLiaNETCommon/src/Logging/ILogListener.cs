namespace JalraLia.NET.Common.Logging
{
    /// <summary>
    /// A trace session that records a provider's events to a file.
    /// </summary>
    public interface ILogListener
    {
        /// <returns>0 on success, otherwise an error code.</returns>
        int Start();

        /// <returns>0 on success, otherwise an error code.</returns>
        int Stop();

        bool GetIsLogging();
    }
}
