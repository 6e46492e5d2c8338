/*
 * Collects fixed category, action and label strings for analytics events, so code that uses them
 * spells each event name the same way. The values are grouped by role: categories for application
 * areas and setup wizards, actions for mount, option and partner offer events, labels for options
 * and system type, and a set of catch-related names at the end. Because they are const, they are
 * embedded into calling assemblies at build time, so a renamed value reaches those callers only
 * after they are rebuilt.
 */
namespace DotNetCommon.Utils
{
    public static class AnalyticsStrings
    {
        // Number from Google
        public const string ANALYTICS_ID_GOOGLE_ANALYTICS_ACCOUNT = "UA-XXXXXXXX-X";

        public const string ANALYTICS_ACT_GROUPS_ACTIVATIONS = "GroupsActivations";

        public const string ANALYTICS_CATEGORY_APP = "Application";
        public const string ANALYTICS_CATEGORY_GUI = "GUI";
        public const string ANALYTICS_CATEGORY_OPTION_CHANGES = "OptionChanges";
        public const string ANALYTICS_CATEGORY_OFFERS = "partnerOffers";

        //Actions For Wizards
        public const string ANALYTICS_CATEGORY_INSTALL = "install";
        public const string ANALYTICS_CATEGORY_DOWNLOADER = "downloader";
        public const string ANALYTICS_CATEGORY_MICRO_DOWNLOADER = "downloaderMicro";
        public const string ANALYTICS_CATEGORY_REINSTALL = "reinstall";
        public const string ANALYTICS_CATEGORY_UPDATE = "update";
        public const string ANALYTICS_CATEGORY_UNINSTALL = "uninstall";

        public const string ANALYTICS_CAT_CATCH = "Catch";

        public const string ANALYTICS_ACT_WIZARDS = "Wizards";
        public const string ANALYTICS_ACT_WAY = "MountWay";
        public const string ANALYTICS_ACT_TYPE = "MountType";
        public const string ANALYTICS_ACT_SOURCE = "MountSource";
        public const string ANALYTICS_ACT_IMAGE_TYPE = "ImageType";
        public const string ANALYTICS_ACT_THEME = "Theme";
        public const string ANALYTICS_ACT_ALLOW_STAT = "AllowStat";
        public const string ANALYTICS_ACT_CATCH_DEVICES = "CatchDevices";
        public const string ANALYTICS_ACT_SEND = "Send";

        public const string ANALYTICS_ACT_BROWSE = "Browse";
        public const string ANALYTICS_ACT_SEND_FILE = "SendFile";
        public const string ANALYTICS_ACT_SEND_FOLDER = "SendFolder";

        public const string ANALYTICS_ACT_DEVICE_COUNT = "DeviceCount";

        //Offers actions
        public const string ANALYTICS_ACT_OFFER_SHOWN = "offerShown";
        public const string ANALYTICS_ACT_OFFER_STARTED = "offerInstallStarted";
        public const string ANALYTICS_ACT_OFFER_POST_CHECK_FAIL = "offerPostCheckFailed";
        public const string ANALYTICS_ACT_NO_OFFERS_TO_SHOW = "noOffersToShow";
        public const string ANALYTICS_ACT_OFFER_IS_NOT_READY = "offerIsNotReady";
        public const string ANALYTICS_ACT_OFFER_CHAIN_LONG = "offersChainTooLong";
        public const string ANALYTICS_ACT_INNER_DOWNLOAD_FAILED = "innerDownloadFailed";
        public const string ANALYTICS_ACT_INNER_RUN_FAILED = "innerRunFailed";

        public const string ANALYTICS_ACTION_MANUAL_CONFIGURATION = "ManualConfiguration";
        public const string ANALYTICS_ACTION_EULA = "EULA";

        public const string ANALYTICS_ACTION_STARTED = "Started";
        public const string ANALYTICS_ACTION_FINISHED = "Finished";
        public const string ANALYTICS_ACTION_CANCELED = "Canceled";
        public const string ANALYTICS_ACTION_CONFIGURED = "Configured";

        public const string ANALYTICS_ACTION_DISABLE_COMPONENT = "disableComponent";
        public const string ANALYTICS_ACTION_ENABLE_COMPONENT = "enableComponent";
        public const string ANALYTICS_ACTION_REBOOT_REQUIRED = "rebootRequired";

        /// <summary>
        /// Its label values are ANALYTICS_LABEL_X64 and ANALYTICS_LABEL_X86 below.
        /// </summary>
        public const string ANALYTICS_ACTION_SYSTEM_TYPE = "systemType"; //x86 or x64

        public const string ANALYTICS_ACTION_QUICK_ACCESS = "QuickAccess";
        public const string ANALYTICS_ACTION_DEVICE_PANEL = "DevicePanel";

        /// <summary>
        /// Unlock and Try carry no ANALYTICS_ACT or ANALYTICS_ACTION prefix, so search by value as
        /// well as by prefix when looking for where event names are used.
        /// </summary>
        public const string ANALYTICS_UNLOCK = "Unlock";
        public const string ANALYTICS_TRY = "Try";

        /// <summary>
        /// Labels name the option or item an event refers to; the three association labels cover
        /// archives, images and vhd files.
        /// </summary>
        public const string ANALYTICS_LABEL_STAT = "statistic";
        public const string ANALYTICS_LABEL_SHORTCUT = "shortcut";
        public const string ANALYTICS_LABEL_ASSOC_ARCHIVES = "archives";
        public const string ANALYTICS_LABEL_ASSOC_IMAGES = "images";
        public const string ANALYTICS_LABEL_ASSOC_HDD = "vhd";
        public const string ANALYTICS_LABEL_SCROLL_SHOWN = "ScrollShown";

        public const string ANALYTICS_LABEL_X64 = "x64";
        public const string ANALYTICS_LABEL_X86 = "x86";

        //catch
        public const string CATCH_BACKUP = "CatchBackup";
        public const string CREATION_STARTED = "CreationStarted";
        public const string SOURCE = "Source";
        public const string CREATION_FINISHED = "CreationFinished";
    }

}
