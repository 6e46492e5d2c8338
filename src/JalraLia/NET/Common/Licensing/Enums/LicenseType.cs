/*
 * License kinds used in LicenseInfo and ActivationLicenseInfo, where ltNotSelected is 0, the value
 * of a zeroed field.
 */
namespace JalraLia.NET.Common.Licensing.Enums
{
    public enum LicenseType
    {
        ltNotSelected = 0,
        ltFree = 1,
        ltTrial = 2,
        ltPaid = 3,
        ltSubscription = 4
    }
}
