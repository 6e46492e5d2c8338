using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using DotNetCommon;
using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.MainWindow;

namespace DTClient.View.WizardCatalogs
{
    /// <summary>
    /// A sidebar catalog: its title and a tile for each wizard of its types that this program has.
    /// </summary>
    public partial class WizardCatalogBase : UserControl
    {
        public WizardCatalogBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent has created CatalogTitle
        /// and Tiles before they are set.
        /// </summary>
        protected WizardCatalogBase(WizardCatalogType catalogType, string title, params ProjectType[] wizardTypes)
            : this()
        {
            CatalogType = catalogType;
            CatalogTitle.Text = title;
            // Every tile in every catalog shares the main window's home host.
            DTLiteUltraWizardHost host = DTLiteUltraMainWindowVM.Instance.HomeHost.Model;
            // A type the factory cannot build gets no tile, and with no factory set the catalog is
            // empty; tiles keep the order of wizardTypes.
            Wizards = new ObservableCollection<FilteredWizard>(wizardTypes
                .Where(type => BaseApp.WizardViewFactory != null && BaseApp.WizardViewFactory.CanCreateWizard(type))
                .Select(type => new FilteredWizard(type, host)));
            Tiles.ItemsSource = Wizards;
        }

        public WizardCatalogType CatalogType { get; private set; }

        public ObservableCollection<FilteredWizard> Wizards { get; private set; }

        /// <summary>
        /// Shows as its catalog type name, e.g. "MainPage".
        /// </summary>
        public override string ToString()
        {
            return CatalogType.ToString();
        }
    }

    public class MainCatalogView : WizardCatalogBase
    {
        /// <summary>
        /// With DTLiteUltraWizardViewFactory as the factory, only ImageCatalogAddItem,
        /// AdvancedMount and NewBackup of these six have builders, so Home shows three tiles.
        /// </summary>
        public MainCatalogView()
            : base(WizardCatalogType.MainPage, "Home", ProjectType.ImageCatalogAddItem, ProjectType.AdvancedMount,
                ProjectType.CreateDataImage, ProjectType.Grab, ProjectType.BurnISOImage, ProjectType.NewBackup)
        {
        }
    }

    public class DrivesCatalogView : WizardCatalogBase
    {
        /// <summary>
        /// With DTLiteUltraWizardViewFactory, three of these six types have builders:
        /// AdvancedMount, WinExplorerMount and VirtualWritableROM.
        /// </summary>
        public DrivesCatalogView()
            : base(WizardCatalogType.DrivesCatalog, "Drives", ProjectType.AdvancedMount, ProjectType.WinExplorerMount,
                ProjectType.TrueCryptMountFile, ProjectType.TrueCryptMountDrive, ProjectType.CreateVirtualRom,
                ProjectType.VirtualWritableROM)
        {
        }
    }

    public class PreferencesCatalogView : WizardCatalogBase
    {
        /// <summary>
        /// With DTLiteUltraWizardViewFactory, five of these six have builders; enetworkdevices gets
        /// no tile.
        /// </summary>
        public PreferencesCatalogView()
            : base(WizardCatalogType.SettingsCatalog, "Preferences", ProjectType.etsGeneral, ProjectType.etsIntegration,
                ProjectType.etgConnectivityPrefs, ProjectType.etsConfirmations, ProjectType.etsCustomisedFolderPreferenced,
                ProjectType.enetworkdevices)
        {
        }
    }

    public class NewImageCatalogView : WizardCatalogBase
    {
        public NewImageCatalogView()
            : base(WizardCatalogType.ImageEditorCatalog, "New image", ProjectType.CreateDataImage, ProjectType.CreateAudioCDImage,
                ProjectType.EditDataImage, ProjectType.EditAudioCDImage, ProjectType.ConvertISO2DiscImage, ProjectType.Grab)
        {
        }
    }

    public class DiscBurnCatalogView : WizardCatalogBase
    {
        public DiscBurnCatalogView()
            : base(WizardCatalogType.BurnCatalog, "Burn", ProjectType.BurnISOImage, ProjectType.BurnDataDVD,
                ProjectType.BurnAudioCD, ProjectType.CopyDrive, ProjectType.EraseDisc)
        {
        }
    }

    public class VirtualHDDCatalogView : WizardCatalogBase
    {
        /// <summary>
        /// With DTLiteUltraWizardViewFactory, only WinExplorerMount of these three has a builder.
        /// </summary>
        public VirtualHDDCatalogView()
            : base(WizardCatalogType.VHDCatalog, "Virtual HDD", ProjectType.VHD_Create, ProjectType.TrueCryptCreateFile,
                ProjectType.WinExplorerMount)
        {
        }
    }

    public class USBCatalogView : WizardCatalogBase
    {
        public USBCatalogView()
            : base(WizardCatalogType.USBCatalog, "USB", ProjectType.CreateBootableUSB, ProjectType.Protect, ProjectType.GrabUSB)
        {
        }
    }
}
