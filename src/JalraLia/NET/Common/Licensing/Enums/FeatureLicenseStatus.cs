/*
 * Per-feature license state, numbered from 1, so a zeroed FeatureState matches no member.
 */
namespace JalraLia.NET.Common.Licensing.Enums
{
    public enum FeatureLicenseStatus
    {
        flsNotActivated = 1,
        flsTrial = 2,
        flsPaid = 3
    }
}
