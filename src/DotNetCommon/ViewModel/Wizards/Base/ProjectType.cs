namespace DotNetCommon.ViewModel.Wizards.Base
{
    /// <summary>
    /// The wizards and pages the client opens. Values are fixed because they pick the tile name
    /// and description strings (EngineHelper) and are parsed back from their names.
    /// </summary>
    public enum ProjectType
    {
        Image = 1,
        Data = 2,
        Grab = 3,
        GrabUSB = 4,
        Protect = 5,
        CheckImage = 6,
        CopyDrive = 7,
        CDPerf = 8,
        EraseDisc = 9,
        BurnISOImage = 10,
        BurnDataDVD = 11,
        BurnAudioCD = 12,
        ImageEdit = 13,
        EditDataImage = 14,
        EditAudioCDImage = 15,
        CreateDataImage = 16,
        CreateAudioCDImage = 17,
        ConvertISO2DiscImage = 18,
        CreateBootableUSB = 19,
        CreateVirtualRom = 20,
        WritableROM = 21,
        VirtualWritableROM = 22,
        Virtual_HDD = 23,
        VHD_Create = 24,
        TrueCrypt = 25,
        TrueCryptCreateFile = 26,
        TrueCryptMountFile = 27,
        TrueCryptMountDrive = 28,
        VeraCrypt = 29,
        AdvancedMount = 30,
        WinExplorerMount = 31,
        ImageCatalogAddItem = 32,
        NewBackup = 33,
        EditBackup = 34,
        BackupTasks = 35,
        Preferences_General = 36,
        Preferences_Integration = 37,
        Preferences_Folders = 38,
        Preferences_Notification = 39,
        Preferences_Notifications = 40,
        Preferences_OnlineSupport = 41,
        Preferences_CatchSupport = 42,
        eeditimage = 43,
        // The main window's names of the two backup wizards.
        newbackup = NewBackup,
        newbackup_incremental = EditBackup,
        eSafecopy = 46,
        eNetworkFileCopy = 47,
        enetworkdevices = 48,
        newdrive = 49,
        etsGeneral = 50,
        etsIntegration = 51,
        etgConnectivityPrefs = 52,
        etsConfirmations = 53,
        etsCustomisedFolderPreferenced = 54
    }

    /// <summary>The side bar's wizard catalogs (pages of wizard tiles).</summary>
    public enum WizardCatalogType
    {
        // The catalog the window opens with at start-up: the home page. Declared before MainPage,
        // so that the value's name (ToString, sent with FireWizardChanged) is "MainPage".
        Disks2Image,
        // Indexes into DTLiteUltraWizardHost.WizardCatalogs: the order is that list's.
        MainPage = Disks2Image,
        DrivesCatalog,
        SettingsCatalog,
        ImageEditorCatalog,
        BurnCatalog,
        VHDCatalog,
        USBCatalog
    }
}
