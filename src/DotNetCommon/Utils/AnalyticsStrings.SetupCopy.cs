namespace DotNetCommon.Utils
{
    public static class AnalyticsStrings
    {
        #region // --- strings

        /// <summary>
        /// Tracking id for the analytics account that events are sent to.
        /// </summary>
        public const string ANALYTICS_ID_GOOGLE_ANALYTICS_ACCOUNT = "UA-00000000-0";

        /// <summary>
        /// Strings below are sent as the category, action and label fields of analytics events;
        /// renaming one splits its reports from earlier data.
        /// </summary>
        public const string ANALYTICS_ACT_GROUPS_ACTIVATIONS = "GroupsActivations";
        // event categories
        public const string ANALYTICS_CATEGORY_APP = "Application";
        public const string ANALYTICS_CATEGORY_GUI = "GUI";
        public const string ANALYTICS_CATEGORY_OPTION_CHANGES = "OptionChanges";
        /// <summary>
        /// Category for partner offer events, used with the offer actions below.
        /// </summary>
        public const string ANALYTICS_CATEGORY_OFFERS = "partnerOffers";
        public const string ANALYTICS_CATEGORY_INSTALL = "install";
        public const string ANALYTICS_CATEGORY_DOWNLOADER = "downloader";
        public const string ANALYTICS_CATEGORY_MICRO_DOWNLOADER = "downloaderMicro";
        public const string ANALYTICS_CATEGORY_REINSTALL = "reinstall";
        public const string ANALYTICS_CATEGORY_UPDATE = "update";
        public const string ANALYTICS_CATEGORY_UNINSTALL = "uninstall";

        public const string ANALYTICS_CAT_CATCH = "Catch";

        // event actions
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

        /// <summary>
        /// Offer funnel actions: shown, install started, post-check failure, and the cases where no
        /// offer could be shown.
        /// </summary>
        public const string ANALYTICS_ACT_OFFER_SHOWN = "offerShown";
        public const string ANALYTICS_ACT_OFFER_STARTED = "offerInstallStarted";
        public const string ANALYTICS_ACT_OFFER_POST_CHECK_FAIL = "offerPostCheckFailed";
        public const string ANALYTICS_ACT_NO_OFFERS_TO_SHOW = "noOffersToShow";
        public const string ANALYTICS_ACT_OFFER_IS_NOT_READY = "offerIsNotReady";
        /// <summary>
        /// Logged when the number of offers tried in one run goes past the chain limit.
        /// </summary>
        public const string ANALYTICS_ACT_OFFER_CHAIN_LONG = "offersChainTooLong";
        /// <summary>
        /// Inner download and run failures are reported apart, so a failed fetch is not counted as
        /// a failed run.
        /// </summary>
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
        /// <summary>
        /// Reported when setup changes need a restart, as with moves that wait for a reboot.
        /// </summary>
        public const string ANALYTICS_ACTION_REBOOT_REQUIRED = "rebootRequired";
        public const string ANALYTICS_ACTION_SYSTEM_TYPE = "systemType";

        public const string ANALYTICS_ACTION_QUICK_ACCESS = "QuickAccess";
        public const string ANALYTICS_ACTION_DEVICE_PANEL = "DevicePanel";

        public const string ANALYTICS_UNLOCK = "Unlock";
        public const string ANALYTICS_TRY = "Try";

        public const string ANALYTICS_LABEL_STAT = "statistic";
        public const string ANALYTICS_LABEL_SHORTCUT = "shortcut";
        public const string ANALYTICS_LABEL_ASSOC_ARCHIVES = "archives";
        public const string ANALYTICS_LABEL_ASSOC_IMAGES = "images";
        public const string ANALYTICS_LABEL_ASSOC_HDD = "vhd";
        public const string ANALYTICS_LABEL_SCROLL_SHOWN = "ScrollShown";
        /// <summary>
        /// Labels for the system bitness recorded with the systemType action.
        /// </summary>
        public const string ANALYTICS_LABEL_X64 = "x64";
        public const string ANALYTICS_LABEL_X86 = "x86";


        public const string CATCH_BACKUP = "CatchBackup";
        public const string CREATION_STARTED = "CreationStarted";
        public const string SOURCE = "Source";
        public const string CREATION_FINISHED = "CreationFinished";

        #endregion
    }
}
