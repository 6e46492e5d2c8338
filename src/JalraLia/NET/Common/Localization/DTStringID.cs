namespace JalraLia.NET.Common.Localization
{
    /// <summary>Named strings; the language file keys them by these names.</summary>
    public enum DTStringID
    {
        FormatString_Message_SendLogs,
        InfoMessage_Caption,
        Button_Open
    }
}
