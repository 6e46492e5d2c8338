/*
 * Actions and pages of a license wizard, numbered implicitly from Info = 0 to Back = 14; the
 * grouping comments don't change the values.
 */
namespace JalraLia.NET.Common.Licensing.Enums
{
    public enum LicenseWizardActions
    {
        //Info
        Info,

        //Error/warning
        LicensePaidUnchecked,
        LicenseTrialUnchecked,
        LicenseErrorWithOffer,
        LicenseTrialWarning,
        LicenseTrialExpired,
        LicenseTryExpired,

        //Walk through pages
        WelcomeNotActivatedPage,
        WelcomeTrialPage,

        //Wizard page
        EnterSerial,
        Finish,
        UpdateAvailable,
        EnterEmail,

        Close,
        Back
    }
}
