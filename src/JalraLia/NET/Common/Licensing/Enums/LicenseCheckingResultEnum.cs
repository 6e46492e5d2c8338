/*
 * Outcome codes for LicenseCheckResult.Result. The values are implicit and run from lcrSuccess = 0
 * to lcrBlockedUser = 24, so inserting or reordering a member renumbers everything after it and
 * misreads the native codes.
 */
namespace JalraLia.NET.Common.Licensing.Enums
{
    public enum LicenseCheckingResultEnum
    {
        lcrSuccess,
        lcrFailed,
        lcrInvalidLicense,
        lcrRequestEmail,
        lcrTryLater,
        lcrTrialExpired,
        lcrConnectionError,
        lcrUncheckedWarning,
        lcrUncheckedTimeout,
        lcrSystemIdChanged,
        lcrOnAnotherSystemId,
        lcrNetServiceUnsupportedVersion,
        lcrApplicationIsCorrupted,
        lcrNetServiceConnectionError,
        lcrTrialWarning,
        lcrNotActivated,
        lcrUpdatePeriodRanOut,
        lcrDataFileSavingError,
        lcrSerialIsOld,
        lcrEmptyMultilicenseInstances,
        lcrSubscriptionAuthError,
        lcrUserAlreadyExists,
        lcrSubscriptionExpired,
        lcrSubscriptionDifferentOwner,
        lcrBlockedUser
    };
}
