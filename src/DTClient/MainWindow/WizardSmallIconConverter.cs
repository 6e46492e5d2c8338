/*
 * Gives XAML one shared converter that maps a bound ProjectType to a small icon for lists and
 * sidebars. It works like the large-icon converter but has its own key per case. Several types
 * share a small icon, and some keys come from sidebar icon sets rather than the small wizard
 * icons. Non-ProjectType values and types with no case, including all preferences types and
 * EditBackup, give null. Converting back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using DTClient.MainWindow;
using DotNetCommon;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DTClient.MainWindow
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class WizardSmallIconConverter : MarkupExtension, IValueConverter
    {
        private static WizardSmallIconConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Created on the first markup use and shared by every later one.
            return _converter ?? (_converter = new WizardSmallIconConverter());
        }

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // A null or non-ProjectType value skips the switch and returns null.
            if (o is ProjectType)
            {
                switch ((ProjectType)o)
                {
                    // Both TrueCrypt file types share the sidebar TrueCrypt icon; the drive
                    // variant has its own.
                    case ProjectType.TrueCryptCreateFile:
                        return Application.Current.TryFindResource("ICSideBarTrueCrypt") as ImageSource;
                    case ProjectType.TrueCryptMountFile:
                        return Application.Current.TryFindResource("ICSideBarTrueCrypt") as ImageSource;
                    case ProjectType.TrueCryptMountDrive:
                        return Application.Current.TryFindResource("IcoWizardAddDriveSmall") as ImageSource;
                    // VHD_Create shares ICSideBarHDD with WinExplorerMount below.
                    case ProjectType.VHD_Create:
                        return Application.Current.TryFindResource("ICSideBarHDD") as ImageSource;
                    // The writable virtual burner uses a sidebar icon rather than a small wizard
                    // icon.
                    case ProjectType.VirtualWritableROM:
                        return Application.Current.TryFindResource("ICSideBarVirtualBurner") as ImageSource;
                    case ProjectType.CreateVirtualRom:
                        return Application.Current.TryFindResource("IcoWizardCreateRAMSmall") as ImageSource;
                    case ProjectType.BurnAudioCD:
                        return Application.Current.TryFindResource("IcoWizardBurnAudioSmall") as ImageSource;
                    case ProjectType.BurnISOImage:
                        return Application.Current.TryFindResource("IcoWizardBurnImageSmall") as ImageSource;
                    case ProjectType.BurnDataDVD:
                        return Application.Current.TryFindResource("IcoWizardBurnDataSmall") as ImageSource;
                    case ProjectType.ConvertISO2DiscImage:
                        return Application.Current.TryFindResource("IcoWizardConvertImageSmall") as ImageSource;
                    case ProjectType.CopyDrive:
                        return Application.Current.TryFindResource("IcoWizardCopySmall") as ImageSource;
                    // Creating and editing an audio image share one icon, and the two data-image
                    // types below also share one.
                    case ProjectType.CreateAudioCDImage:
                        return Application.Current.TryFindResource("ICSideBarAudio") as ImageSource;
                    case ProjectType.EditAudioCDImage:
                        return Application.Current.TryFindResource("ICSideBarAudio") as ImageSource;
                    case ProjectType.CreateBootableUSB:
                        return Application.Current.TryFindResource("IcoWizardBootableUSBSmall") as ImageSource;
                    case ProjectType.CreateDataImage:
                        return Application.Current.TryFindResource("IcoWizardDataImageSmall") as ImageSource;
                    case ProjectType.EditDataImage:
                        return Application.Current.TryFindResource("IcoWizardDataImageSmall") as ImageSource;
                    // CheckImage has an icon only in this converter; the large-icon converter
                    // returns null for it.
                    case ProjectType.CheckImage:
                        return Application.Current.TryFindResource("IcoScanDefault") as ImageSource;
                    case ProjectType.NewBackup:
                        return Application.Current.TryFindResource("IcoWizardBackupTaskSmall") as ImageSource;
                    case ProjectType.EraseDisc:
                        return Application.Current.TryFindResource("IcoWizardEraseDiscSmall") as ImageSource;
                    // Grab and GrabUSB take icons from the tools and network-device sidebars.
                    case ProjectType.Grab:
                        return Application.Current.TryFindResource("ToolsSideBarGrab") as ImageSource;
                    case ProjectType.Protect:
                        return Application.Current.TryFindResource("IcoWizardProtectUSBSmall") as ImageSource;
                    case ProjectType.GrabUSB:
                        return Application.Current.TryFindResource("NetDeviceSideBarSdCard") as ImageSource;
                    case ProjectType.BackupTasks:
                        return Application.Current.TryFindResource("IcoWizardBackupTasksSmall") as ImageSource;
                    case ProjectType.ImageCatalogAddItem:
                        return Application.Current.TryFindResource("IcoWizardImageCatalogSmall") as ImageSource;
                    case ProjectType.AdvancedMount:
                        return Application.Current.TryFindResource("IcoWizardMountImageSmall") as ImageSource;
                    case ProjectType.WinExplorerMount:
                        return Application.Current.TryFindResource("ICSideBarHDD") as ImageSource;
                }
            }
            // Reached for any ProjectType not listed, such as the preferences pages, so they show
            // no small icon.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Called only by two-way bindings, which this converter does not support.
            throw new NotImplementedException();
        }
    }
}
