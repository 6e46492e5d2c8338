/*
 * Backs the wizard page for desktop integration: which disk-image file types the application is
 * associated with, which of four shell context-menu flags are on, and whether the catch shell
 * extension is used. Each editable value has an "Old" twin, filled when state is loaded, so
 * IsAnyOptionChanged and Apply can compare current values against loaded ones. Apply first writes
 * file associations through the admin-operations decider, then stores changed flags under the
 * Config registry area, then registers or unregisters the shell extension if ShellUtils says its
 * state must change. If that registration fails, the registry flags are put back. Most setters
 * also raise NextIsEnabled and NextButtonUacRequired, and the latter is computed by
 * NeedUacToApply.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.ViewModel.Wizards.Pages.Preferences;
using UacHelper.SharedClasses;
using DotNetCommon;
using EngineLib;
using DotNetCommon.Utils;
using JalraLiaBusServiceLib;
using System;
using System.Runtime.InteropServices;
using UacHelper;
using DotNetCommon.ViewModel;
using System.Windows.Controls;
using DotNetCommon.App;

namespace DTClient.ViewModel.Wizards.Pages
{
    public sealed partial class IntegrationPageVM : PreferencesPageBase
    {
        #region init

        /// <summary>
        /// Order matters here: the extension list must exist before FillImageExtensionOld copies it
        /// and before LocalizeCheckAll scans it. The two aggregator handlers are the same methods
        /// SetInitialValues calls, so a recheck reloads both the live values and their Old
        /// snapshots.
        /// </summary>
        public IntegrationPageVM(DTWizardBase wizard)
            : base(wizard)
        {
            CreateImageExtensionList();
            // This snapshot holds whatever Checked values the new items start with;
            // SetInitialValues takes it again later.
            FillImageExtensionOld();
            LocalizeCheckAll();
            ShellExtensionsText.TranslationId = 6301; //Enable shell extensions
            EventAggregator.OnRecheckWinIntegration += CheckShellExtensionsFeature;
            EventAggregator.OnRecheckCatchShellIntegration += CheckCatchShellExtensions;
        }

        #endregion init

        #region private variables

        /// <summary>
        /// Caption of the select/unselect-all control; LocalizeCheckAll switches its translation
        /// id.
        /// </summary>
        private Localizable _checkAllLocalizable = new Localizable();
        /// <summary>
        /// Each setting field below is paired with an Old field that holds the value last loaded,
        /// which IsAnyOptionChanged and Apply compare against.
        /// </summary>
        private bool _shellMountTC;
        private bool _shellMountTCOld;

        private bool _shellMount;
        private bool _shellMountOld;

        private bool _shellEditBurn;
        private bool _shellEditBurnOld;

        private bool _shellDevices;
        private bool _shellDevicesOld;

        private Localizable _shellExtensionText = new Localizable();
        private bool _shellExtensionControlsAreEnabled;
        /// <summary>
        /// Combined enabled state as loaded by CheckShellExtensionsFeature; it is compared against
        /// EnableShellExtensions, not against a single flag.
        /// </summary>
        private bool _enableShellExtensionsOld;

        private bool _isUseCatchShellExt;
        private bool _isUseCatchShellExtOld;

        /// <summary>
        /// CheckCatchShellExtensions resets this to false on each check and sets it true only when
        /// the network device service reports it has started.
        /// </summary>
        private bool _catchShellExtensionEnabled;

        private RelayCommand _selectUnselectAllCommand;

        private BindingList<ImageExtensionBase> _imageExtensions;
        /// <summary>
        /// Holds separate ImageExtension copies with only FileType and Checked, so ticking items in
        /// the live list leaves the snapshot untouched.
        /// </summary>
        private BindingList<ImageExtensionBase> _imageExtensionsOld;

        #endregion

        public Localizable CheckAllLocalizable
        {
            get { return _checkAllLocalizable; }
        }

        /// <summary>
        /// True when no item is unchecked, so an empty list also counts as all checked.
        /// </summary>
        public bool IsAllExtensionsChecked
        {
            get
            {
                return !(from d in ImageExtensions where !d.Checked select d).Any();
            }
        }

        public ICommand SelectUnselectAllCommand
        {
            get { return _selectUnselectAllCommand ?? (_selectUnselectAllCommand = new RelayCommand(this.SelectUnselectAll)); }
        }

        /// <summary>
        /// Works on the whole group: if every item is checked, all become unchecked; otherwise, for
        /// example with 3 of 26 unchecked, all 26 become checked. The flag is read once before the
        /// loop so the choice does not change while items are being set.
        /// </summary>
        private void SelectUnselectAll()
        {
            var extensionsAreChecked = IsAllExtensionsChecked;
            foreach (var extension in ImageExtensions)
            {
                extension.Checked = !extensionsAreChecked;
            }

            OnPropertyChanged("IsAllExtensionsChecked");
            OnPropertyChanged("CheckAllLocalizable");
        }

        public BindingList<ImageExtensionBase> ImageExtensions
        {
            get { return _imageExtensions; }
            // Replacing the list here does not attach the ListChanged handler; that handler is
            // attached only in CreateImageExtensionList.
            set
            {
                _imageExtensions = value;
                OnPropertyChanged("ImageExtensions");
            }
        }

        /// <summary>
        /// Each of the four shell flags also raises EnableShellExtensions, because that property is
        /// derived from them.
        /// </summary>
        public bool ShellMountTC
        {
            get
            {
                return _shellMountTC;
            }
            set
            {
                if (value == _shellMountTC)
                    return;
                _shellMountTC = value;
                OnPropertyChanged("ShellMountTC");
                OnPropertyChanged("EnableShellExtensions");
                OnPropertyChanged("NextIsEnabled");
                OnPropertyChanged("NextButtonUacRequired");
            }
        }

        public bool ShellMount
        {
            get
            {
                return _shellMount;
            }
            set
            {
                if (value == _shellMount)
                    return;
                _shellMount = value;
                OnPropertyChanged("ShellMount");
                OnPropertyChanged("EnableShellExtensions");
                OnPropertyChanged("NextIsEnabled");
                OnPropertyChanged("NextButtonUacRequired");
            }
        }

        public bool ShellDevices
        {
            get
            {
                return _shellDevices;
            }
            set
            {
                if (value == _shellDevices)
                    return;
                _shellDevices = value;
                OnPropertyChanged("ShellDevices");
                OnPropertyChanged("EnableShellExtensions");
                OnPropertyChanged("NextIsEnabled");
                OnPropertyChanged("NextButtonUacRequired");
            }
        }

        public bool ShellEditBurn
        {
            get
            {
                return _shellEditBurn;
            }
            set
            {
                if (value == _shellEditBurn)
                    return;
                _shellEditBurn = value;
                OnPropertyChanged("ShellEditBurn");
                OnPropertyChanged("EnableShellExtensions");
                OnPropertyChanged("NextIsEnabled");
                OnPropertyChanged("NextButtonUacRequired");
            }
        }

        /// <summary>
        /// Reads true if any of the four flags is set. Setting it writes the same value to all
        /// four, so setting false clears them all. The final notification covers the case where
        /// every flag already had that value and no flag setter raised anything.
        /// </summary>
        public bool EnableShellExtensions
        {
            get
            {
                return ShellMountTC || ShellMount || ShellDevices || ShellEditBurn;
            }
            set
            {
                ShellMountTC = value;
                ShellMount = value;
                ShellDevices = value;
                ShellEditBurn = value;
                OnPropertyChanged("EnableShellExtensions");
            }
        }

        /// <summary>
        /// Set by CheckShellExtensionsFeature from whether the win-integration feature is
        /// activated.
        /// </summary>
        public bool ShellExtensionControlsAreEnabled
        {
            get { return _shellExtensionControlsAreEnabled; }
            set
            {
                if (value == _shellExtensionControlsAreEnabled)
                    return;
                _shellExtensionControlsAreEnabled = value;
                OnPropertyChanged("ShellExtensionControlsAreEnabled");
                OnPropertyChanged("NextIsEnabled");
                OnPropertyChanged("NextButtonUacRequired");
            }
        }

        public bool CatchShellExtensionEnabled
        {
            get { return _catchShellExtensionEnabled; }
            set
            {
                if (value == _catchShellExtensionEnabled)
                    return;
                _catchShellExtensionEnabled = value;

                OnPropertyChanged("CatchShellExtensionEnabled");
                OnPropertyChanged("NextIsEnabled");
                OnPropertyChanged("NextButtonUacRequired");
            }
        }

        public Localizable ShellExtensionsText
        {
            get { return _shellExtensionText; }
            set
            {
                if (_shellExtensionText == value)
                    return;
                _shellExtensionText = value;
                OnPropertyChanged("ShellExtensionsText");
            }
        }

        public override Visibility PreviousButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility MainWindowButtonVisibility
        {
            get { return Visibility.Collapsed; }
        }

        /// <summary>
        /// The combined switch is on only when shell extensions are enabled, registered and the
        /// win-integration feature is active. It must be assigned before the four registry reads:
        /// its setter writes all four flags, and the reads then overwrite each flag with its stored
        /// value, which is off when the value is missing. Each chained assignment sets a live value
        /// and its Old twin together.
        /// </summary>
        private void CheckShellExtensionsFeature()
        {
            EnableShellExtensions =
                _enableShellExtensionsOld =
                ShellUtils.IsShellExtensionsEnabled()
                && ShellUtils.IsShellExtensionsRegistered()
                && BaseApp.IsFeatureActivated("win-integration");

            ShellExtensionControlsAreEnabled = BaseApp.IsFeatureActivated("win-integration");

            ShellMount = _shellMountOld = Convert.ToBoolean(RegistryHelper.GetValue("Config", "ShellMount", 0));
            ShellMountTC = _shellMountTCOld = Convert.ToBoolean(RegistryHelper.GetValue("Config", "ShellMountTC", 0));
            ShellEditBurn = _shellEditBurnOld = Convert.ToBoolean(RegistryHelper.GetValue("Config", "ShellEditBurn", 0));
            ShellDevices = _shellDevicesOld = Convert.ToBoolean(RegistryHelper.GetValue("Config", "ShellDevices", 0));

            // Raised explicitly because the setters above send nothing when a value is unchanged.
            OnPropertyChanged("NextIsEnabled");
        }

        /// <summary>
        /// The catch option counts as in use only when it is enabled and the shell extensions are
        /// registered.
        /// </summary>
        private void CheckCatchShellExtensions()
        {
            IsUseCatchShellExt = _isUseCatchShellExtOld = ShellUtils.IsCatchShellExtensionsEnabled() && ShellUtils.IsShellExtensionsRegistered();

            CatchShellExtensionEnabled = false;
            try
            {
                // A COMException while reading the service status is treated as a stopped service,
                // and CatchShellExtensionEnabled keeps the false set just above.
                CatchShellExtensionEnabled = BaseDSServiceApp.networkDeviceManager.ServiceStatus == EFTServiceStatus.efsStarted;
            }
            catch (COMException)
            {
                BaseDSServiceApp.OnServiceStopped();
            }
        }

        public bool IsUseCatchShellExt
        {
            get { return _isUseCatchShellExt; }
            set
            {
                // The extra notifications are sent only when SetProperty reports that the value
                // changed.
                if (SetProperty(ref _isUseCatchShellExt, value))
                {
                    OnPropertyChanged("IsUseCatchShellExt");
                    OnPropertyChanged("NextIsEnabled");
                    OnPropertyChanged("NextButtonUacRequired");
                }
            }
        }

        /// <summary>
        /// Reloads shell state and catch state, then takes a new snapshot of the extension list so
        /// the baseline for change detection matches what is shown.
        /// </summary>
        public override void SetInitialValues()
        {
            base.SetInitialValues();
            CheckShellExtensionsFeature();
            CheckCatchShellExtensions();
            FillImageExtensionOld();
        }

        /// <summary>
        /// Items are matched to the snapshot by FileType. If there is no match, or the match is not
        /// an ImageExtension, the lookup yields null. A bool never equals null, so that item counts
        /// as changed.
        /// </summary>
        public override bool IsAnyOptionChanged()
        {
            foreach (ImageExtensionBase imgExt in ImageExtensions)
            {
                var i = _imageExtensionsOld.FirstOrDefault(d => d.FileType == imgExt.FileType) as ImageExtension;
                if (imgExt.Checked != i?.Checked) return true;
            }

            return _enableShellExtensionsOld != EnableShellExtensions
                   || ShellMount != _shellMountOld
                   || ShellMountTC != _shellMountTCOld
                   || ShellEditBurn != _shellEditBurnOld
                   || ShellDevices != _shellDevicesOld
                   || IsUseCatchShellExt != _isUseCatchShellExtOld;
        }

        /// <summary>
        /// File associations are written only if they differ from what the engine reports. If
        /// SetFileAssociations fails, an error is shown and the list is rebuilt from new items, but
        /// Apply still goes on to the shell settings and can return true.
        /// </summary>
        public override bool Apply()
        {
            if (FileAssociationsChanged())
            {
                // The decider gets new ImageExtensionBase objects built from each item, not the
                // bound items themselves.
                var imgExts = new List<ImageExtensionBase>();
                foreach (var item in ImageExtensions)
                {
                    imgExts.Add(new ImageExtensionBase(item));
                }

                if (!BaseApp.AdminOperationsDecider.SetFileAssociations(imgExts))
                {
                    DTMessageBox.Show(DTLocalization.GetString(10040), MessageBoxButton.OK, MessageBoxImage.Error);
                    CreateImageExtensionList();
                    OnPropertyChanged("ImageExtensions");
                }
            }

            // Only flags that differ from their loaded values are written.
            if (ShellMount != _shellMountOld)
                RegistryHelper.SetValue("Config", "ShellMount", ShellMount);
            if (ShellMountTC != _shellMountTCOld)
                RegistryHelper.SetValue("Config", "ShellMountTC", ShellMountTC);
            if (ShellEditBurn != _shellEditBurnOld)
                RegistryHelper.SetValue("Config", "ShellEditBurn", ShellEditBurn);
            if (ShellDevices != _shellDevicesOld)
                RegistryHelper.SetValue("Config", "ShellDevices", ShellDevices);
            // A changed catch option also writes ShellExtensionsCatchWasSet as true; the failure
            // path below writes it back as false.
            if (IsUseCatchShellExt != _isUseCatchShellExtOld)
            {
                RegistryHelper.SetValue("Config", "ShellExtensionsCatch", IsUseCatchShellExt);
                RegistryHelper.SetValue("Config", "ShellExtensionsCatchWasSet", true);
            }

            bool toEnable;
            // Runs after the registry writes above. toEnable gives the direction in which
            // registration must change.
            if (ShellUtils.IsShellExtensionsNeedChangeState(out toEnable))
            {
                bool isSuccessful = BaseApp.AdminOperationsDecider.RegisterShellExtensions(toEnable);
                // On failure, all five flags get their loaded values back and Apply returns false.
                // File associations already written in this call are left as they are.
                if (!isSuccessful)
                {
                    RegistryHelper.SetValue("Config", "ShellMount", _shellMountOld);
                    RegistryHelper.SetValue("Config", "ShellMountTC", _shellMountTCOld);
                    RegistryHelper.SetValue("Config", "ShellEditBurn", _shellEditBurnOld);
                    RegistryHelper.SetValue("Config", "ShellDevices", _shellDevicesOld);

                    RegistryHelper.SetValue("Config", "ShellExtensionsCatch", _isUseCatchShellExtOld);
                    RegistryHelper.SetValue("Config", "ShellExtensionsCatchWasSet", false);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a fixed list of 26 file types in this order; only the CUE entry has an extra
        /// label. It writes the field directly and raises no ImageExtensions notification, so
        /// callers such as Apply must raise it themselves.
        /// </summary>
        private void CreateImageExtensionList()
        {
            _imageExtensions = new BindingList<ImageExtensionBase>();

            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftMDX));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftMDS));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftMDF));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftISO));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftIMG));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftCCD));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftISZ));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftCDI));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftB5T));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftB6T));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftBWT));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftNRG));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftVHD));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftTC));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftHC));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftiSCSI));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftVMDK));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftVDI));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftZIP));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sft7Z));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftRAR));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftWIM));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftBIN));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftDAA));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftUIF));
            _imageExtensions.Add(new ImageExtension(SupportedFileType.sftCUE, "(ape, bin, flac, wav)"));

            // This handler keeps the check-all caption and the Next/UAC state in step with edits
            // to the list.
            _imageExtensions.ListChanged += _imageExtensions_CollectionChanged;
        }

        private void FillImageExtensionOld()
        {
            _imageExtensionsOld = new BindingList<ImageExtensionBase>();
            foreach (var item in _imageExtensions)
            {
                ImageExtension tempExtension = new ImageExtension(item.FileType) { Checked = item.Checked };
                _imageExtensionsOld.Add(tempExtension);
            }
        }

        /// <summary>
        /// The caption shows the uncheck-all text (5086) when every item is checked, including when
        /// the list is empty, and the check-all text (5085) otherwise.
        /// </summary>
        private void LocalizeCheckAll()
        {
            bool allExtensionsChecked = true;
            foreach (ImageExtensionBase imageExtension in ImageExtensions)
            {
                if (!imageExtension.Checked)
                {
                    allExtensionsChecked = false;
                    break;
                }
            }
            if (!allExtensionsChecked)
            {
                _checkAllLocalizable.TranslationId = 5085; // Check all;
            }
            else
            {
                _checkAllLocalizable.TranslationId = 5086; // Uncheck all;
            }
            OnPropertyChanged("CheckAllLocalizable");
        }

        private void _imageExtensions_CollectionChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            LocalizeCheckAll();
            OnPropertyChanged("NextIsEnabled");
            OnPropertyChanged("NextButtonUacRequired");
        }

        /// <summary>
        /// Any difference in file associations needs UAC. For example, if the user turns shell
        /// extensions on while ShellUtils reports them disabled and unregistered, the result is
        /// true because registration is needed. Turning them off while the catch extension is
        /// disabled and they are registered also gives true, because they must be unregistered. If
        /// neither applies and the catch option is unchanged, the result is false.
        /// </summary>
        public bool NeedUacToApply()
        {
            if (FileAssociationsChanged())
                return true;
            // These rules mirror the register or unregister decision. The enabled state's rules
            // apply only when it changes; the catch option is examined after them either way.
            bool shellExtensionsChanged = EnableShellExtensions != ShellUtils.IsShellExtensionsEnabled();
            if (shellExtensionsChanged && EnableShellExtensions && !ShellUtils.IsShellExtensionsRegistered()) // need reg
                return true;
            if (shellExtensionsChanged && !EnableShellExtensions && !ShellUtils.IsCatchShellExtensionsEnabled() && ShellUtils.IsShellExtensionsRegistered())// need unreg
                return true;
            if (IsUseCatchShellExt == _isUseCatchShellExtOld)
                return false;
            if (IsUseCatchShellExt && !ShellUtils.IsShellExtensionsRegistered()) // need reg
                return true;
            if (!IsUseCatchShellExt && !ShellUtils.IsShellExtensionsEnabled() && ShellUtils.IsShellExtensionsRegistered())// need unreg
                return true;
            return false;
        }

        /// <summary>
        /// Recomputed on every read. Each NextButtonUacRequired notification therefore queries the
        /// engine and ShellUtils again.
        /// </summary>
        public override bool NextButtonUacRequired
        {
            get { return NeedUacToApply(); }
        }

        /// <summary>
        /// Compares each item's Checked state, as 1 or 0, with the engine's IsFileAssociated
        /// result. For example, a checked ISO item that the engine reports as 0 makes this true. An
        /// engine value other than 0 or 1 also counts as a difference.
        /// </summary>
        public bool FileAssociationsChanged()
        {
            var fileAssociationManager = EngineHelper.DaemonEngine.GetFileAssociationManager();

            return ImageExtensions.Any(d => fileAssociationManager.IsFileAssociated(d.FileType) != (d.Checked ? 1 : 0));
        }

        /// <summary>
        /// False for an empty list.
        /// </summary>
        public bool IsAtLeastOneChecked()
        {
            return ImageExtensions.Any(d => d.Checked);
        }
    }
}
