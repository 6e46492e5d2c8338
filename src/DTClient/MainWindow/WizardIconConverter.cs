/*
 * Gives XAML one shared converter that maps a bound ProjectType to its large wizard icon. Each
 * case looks up a fixed key in the application resources. Values that are not a ProjectType, and
 * wizard types with no case, give null, so the bound image stays empty. Converting back throws, so
 * only one-way bindings work.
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
    public class WizardIconConverter : MarkupExtension, IValueConverter
    {
        private static WizardIconConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Created on the first markup use and shared by every later one.
            return _converter ?? (_converter = new WizardIconConverter());
        }

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            // Null and other types fail this test and return null. So do ProjectType values with
            // no case, such as CheckImage or EditBackup.
            if (o is ProjectType)
            {
                switch ((ProjectType)o)
                {
                    case ProjectType.TrueCryptCreateFile:
                        // TryFindResource returns null for a missing key, and the as cast gives
                        // null for a resource that is not an ImageSource. A missing icon therefore
                        // shows as no image rather than an exception.
                        return Application.Current.TryFindResource("IcoWizardAddTrueCrypt") as ImageSource;
                    case ProjectType.TrueCryptMountFile:
                        return Application.Current.TryFindResource("IcoWizardAddTrueCrypt") as ImageSource;
                    // Mounting a TrueCrypt drive uses the add-drive icon, while both TrueCrypt
                    // file types above share the TrueCrypt one.
                    case ProjectType.TrueCryptMountDrive:
                        return Application.Current.TryFindResource("IcoWizardAddDrive") as ImageSource;
                    case ProjectType.VHD_Create:
                        return Application.Current.TryFindResource("IcoWizardAddVHD") as ImageSource;
                    case ProjectType.VirtualWritableROM:
                        return Application.Current.TryFindResource("IcoWizardCreateWritable") as ImageSource;
                    // The RAM-disc wizard and the writable virtual burner have separate large
                    // icons.
                    case ProjectType.CreateVirtualRom:
                        return Application.Current.TryFindResource("IcoWizardCreateRAM") as ImageSource;
                    case ProjectType.BurnAudioCD:
                        return Application.Current.TryFindResource("IcoWizardBurnAudio") as ImageSource;
                    case ProjectType.BurnISOImage:
                        return Application.Current.TryFindResource("IcoWizardBurnImage") as ImageSource;
                    case ProjectType.BurnDataDVD:
                        return Application.Current.TryFindResource("IcoWizardBurnData") as ImageSource;
                    case ProjectType.ConvertISO2DiscImage:
                        return Application.Current.TryFindResource("IcoWizardConvertImage") as ImageSource;
                    case ProjectType.CopyDrive:
                        return Application.Current.TryFindResource("IcoWizardCopy") as ImageSource;
                    case ProjectType.CreateAudioCDImage:
                        return Application.Current.TryFindResource("IcoWizardAudioImage") as ImageSource;
                    // The edit wizards for audio and data images have their own large icons here.
                    // The small converter reuses the create icons for them.
                    case ProjectType.EditAudioCDImage:
                        return Application.Current.TryFindResource("IcoWizardEditAudioImage") as ImageSource;
                    case ProjectType.CreateBootableUSB:
                        return Application.Current.TryFindResource("IcoWizardBootableUSB") as ImageSource;
                    case ProjectType.CreateDataImage:
                        return Application.Current.TryFindResource("IcoWizardDataImage") as ImageSource;
                    case ProjectType.EditDataImage:
                        return Application.Current.TryFindResource("IcoWizardEditDataImage") as ImageSource;
                    // Only NewBackup has a case, so EditBackup falls through to null.
                    case ProjectType.NewBackup:
                        return Application.Current.TryFindResource("IcoWizardBackupTask") as ImageSource;
                    case ProjectType.EraseDisc:
                        return Application.Current.TryFindResource("IcoWizardEraseDisc") as ImageSource;
                    case ProjectType.Grab:
                        return Application.Current.TryFindResource("IcoWizardGrabDisc") as ImageSource;
                    case ProjectType.Protect:
                        return Application.Current.TryFindResource("IcoWizardProtectUSB") as ImageSource;
                    case ProjectType.GrabUSB:
                        return Application.Current.TryFindResource("IcoWizardGrabFormatUSB") as ImageSource;
                    case ProjectType.BackupTasks:
                        return Application.Current.TryFindResource("IcoWizardBackupTasks") as ImageSource;
                    case ProjectType.ImageCatalogAddItem:
                        return Application.Current.TryFindResource("IcoWizardImageCatalog") as ImageSource;
                    case ProjectType.AdvancedMount:
                        return Application.Current.TryFindResource("IcoWizardMountImage") as ImageSource;
                    // The Explorer-style mount has its own VHD icon here. In the small converter
                    // it shares the hard-disk sidebar icon with VHD_Create.
                    case ProjectType.WinExplorerMount:
                        return Application.Current.TryFindResource("IcoWizardMountVHD") as ImageSource;
                    // The preferences types have large icons only; the small converter has no
                    // preferences cases and gives null for them.
                    case ProjectType.Preferences_General:
                        return Application.Current.TryFindResource("IcoWizardPreferencesGeneral") as ImageSource;
                    // Preferences_Notifications and Preferences_Notification are two different
                    // values with two different icons.
                    case ProjectType.Preferences_Notifications:
                        return Application.Current.TryFindResource("IcoWizardPreferencesConfirmation") as ImageSource;
                    case ProjectType.Preferences_OnlineSupport:
                        return Application.Current.TryFindResource("IcoWizardPreferencesConnection") as ImageSource;
                    case ProjectType.Preferences_CatchSupport:
                        return Application.Current.TryFindResource("IcoWizardPreferencesCatch") as ImageSource;
                    case ProjectType.Preferences_Notification:
                        return Application.Current.TryFindResource("IcoWizardPreferencesMail") as ImageSource;
                    case ProjectType.Preferences_Integration:
                        return Application.Current.TryFindResource("IcoWizardPreferencesIntegration") as ImageSource;
                    case ProjectType.Preferences_Folders:
                        return Application.Current.TryFindResource("IcoWizardPreferencesFolders") as ImageSource;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Called only by two-way bindings, which this converter does not support.
            throw new NotImplementedException();
        }
    }
}
