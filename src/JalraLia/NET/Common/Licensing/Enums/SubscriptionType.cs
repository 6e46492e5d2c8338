/*
 * Subscription kind stored in LicenseInfo and LicenseCheckResult, where a zeroed field reads as
 * ltsFree.
 */
namespace JalraLia.NET.Common.Licensing.Enums
{
    public enum SubscriptionType
    {
        ltsFree = 0,
        ltsPaid = 1,
    }
}
