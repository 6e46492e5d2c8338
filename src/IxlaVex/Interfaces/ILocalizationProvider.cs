namespace IxlaVex.Interfaces
{
    /// <summary>
    /// Supplies localized text by numeric id; check IsInitialized before calling GetString.
    /// </summary>
    public interface ILocalizationProvider
    {
        string GetString(int strId);
        bool IsInitialized { get; }
    }
}
