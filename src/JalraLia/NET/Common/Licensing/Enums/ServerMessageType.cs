/*
 * Severity carried in LicenseCheckResult.MessageType, where a zeroed field reads as smtError.
 */
namespace JalraLia.NET.Common.Licensing.Enums
{
    public enum ServerMessageType
    {
        smtError = 0,
        smtWarning = 1,
        smtInfo = 2
    }
}
