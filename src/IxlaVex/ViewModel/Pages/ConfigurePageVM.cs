/*
 * View model for the install options page. The constructor sets defaults, loads the language list
 * and builds three extension lists, then overwrites the options and the check states with values
 * read from the registry and from SetupHlpLib. SaveConfig writes the same registry values back.
 * Associations turns the extension lists into a string of the same "name:flag" form that
 * UpdateFileAssociations parses. Validation through IDataErrorInfo also sets IsInstallFolderValid,
 * which controls whether the wizard can move on.
 */
using System;
using IxlaVex.ViewModel.Base;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Input;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.AdminRightsFeatures;
using IxlaVex.Classes;
using IxlaVex.Utils;
using System.Collections.ObjectModel;
using JalraLia.NET.Common.Localization;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace IxlaVex.ViewModel.Pages
{
	class ConfigurePageVM : WizardPage, IDataErrorInfo
	{
		public override string PageName { get { return "Configure"; } }

		public ConfigurePageVM(BaseWizard wizard) : base(wizard)
		{
            DesktopShortcut = true;
            StartMenu = true;
            SendStat = true;
            
            // A preset install path takes priority; otherwise Helper supplies the default folder.
            if (!string.IsNullOrEmpty(Installer.Instance.PresetInstallPath))
                InstallFolder = Installer.Instance.PresetInstallPath;
            else
                InstallFolder = Utils.Helper.GetInstallFolder();

            InitLanguages();
            // The lists must exist before UpdateFileAssociations, which looks extensions up in
            // them to set their check states.
            CreateExtLists();
            UpdateFileAssociations();
		    // Registry values replace the defaults set above; a missing value reads as 1, which
		    // means on.
		    SendStat = RegistryHelper.GetValue("", "AllowAnonymousReport", 1) != 0;
            DesktopShortcut = RegistryHelper.GetValue("Installer", "DesktopShortcut", 1) != 0;
            StartMenu = RegistryHelper.GetValue("Installer", "StartMenu", 1) != 0;
            WinGadget = RegistryHelper.GetValue("Installer", "WinGadget", 1) != 0;

		    // SendStatText is built from a localized string, so a language change must tell
		    // bindings to read it again.
		    TranslationManager.Instance.LanguageChanged += (o, e) => OnPropertyChanged("SendStatText");

		}

        /// <summary>
        /// Reads a comma-separated list of "ext:flag" pairs, for example "iso:1,zip:0", which
        /// checks iso in the image list and unchecks zip in the archive list.
        /// </summary>
        private void UpdateFileAssociations()
        {
            SetupHlpLib.GetFileAssociations(IntPtr.Zero, 0);
            string assocExts = SetupHlpLib.GetVar(11);

            string[] extArray = assocExts.Split(new char[] { ',' });
            foreach(string extPair in extArray)
            {
                // A pair that does not split into exactly two parts is skipped.
                string[] extInfo = extPair.Split(new char[] { ':' });
                if (extInfo.Length == 2)
                {
                    string extName = extInfo[0];
                    
                    var assocList = _imageExtensions;
                    // Archive and disk names go to their own lists, and all other names are looked
                    // up in the image list.
                    if (extName == "zip" || extName == "rar" || extName == "7z" || extName == "wim")
                    {
                        assocList = _archExtensions;
                    }
                    else if (extName == "vhd" || extName == "tc" || extName == "hc" || extName == "vmdk" || extName == "vdi" || extName == "iscsi")
                    {
                        assocList = _diskExtensions;
                    }

                    // A name that is in none of the lists gives null and is ignored.
                    // SingleOrDefault would throw if a list held a name twice, and CreateExtLists
                    // adds each name once.
                    ImageExtension imgExt = assocList.SingleOrDefault(p => p.ExtName == extName);
                    if (imgExt != null)
                    {
                        // Only "1" checks an extension; any other flag unchecks it.
                        imgExt.Checked = extInfo[1] == "1";
                    }
                }
            }
        }
        
        /// <summary>
        /// Writes each option as 1 or 0 under the same keys the constructor reads.
        /// </summary>
        public void SaveConfig()
        {
            RegistryHelper.SetValue("", "AllowAnonymousReport", (SendStat ? 1 : 0));
            RegistryHelper.SetValue("Installer", "DesktopShortcut", (DesktopShortcut ? 1 : 0));
            RegistryHelper.SetValue("Installer", "StartMenu", (StartMenu ? 1 : 0));
            RegistryHelper.SetValue("Installer", "WinGadget", (WinGadget ? 1 : 0));
        }

        protected override void NavigateToNextPage()
        {
            // Next is handled by running the welcome page's Next command rather than the base
            // navigation.
            _wizard.GetPage("Welcome").NextCommand.Execute(null);
        }

        protected override bool CanGoNext()
        {
            // This flag is only updated when the indexer below is asked about InstallFolder, which
            // binding validation does.
            return IsInstallFolderValid;
        }


        public string InstallFolder
        {
            get { return _installFolder; }
            set
            {
                if (value == _installFolder) return;
                _installFolder = value;
                OnPropertyChanged("InstallFolder");
            }
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// No object-level error; only the InstallFolder property is validated.
        /// </summary>
        public string Error { get { return null; } }

        public string this[string propertyName]
        {
            get
            {
                string validationMessage = String.Empty;

                if(propertyName == "InstallFolder")
                {
                    string temp = InstallFolder;
                    temp = temp.Trim();
                    // The folder is invalid if it is only whitespace or if Helper.IsValidPath
                    // rejects the untrimmed value. Either result also updates
                    // IsInstallFolderValid.
                    if (temp == "" || !Helper.IsValidPath(InstallFolder))
                    {
                        IsInstallFolderValid = false;
                        validationMessage = "Path not valid";
                    }
                    else IsInstallFolderValid = true;
                }

                return validationMessage;
            }
        }
        #endregion

        public bool IsInstallFolderValid
        {
            get { return _isInstallFolderValid; }
            set
            {
                if (value == _isInstallFolderValid) return;
                _isInstallFolderValid = value;
                OnPropertyChanged("IsInstallFolderValid");
            }
        }

        public bool DesktopShortcut
        {
            get { return _desktopShortcut; }
            set
            {
                if (value == _desktopShortcut) return;
                _desktopShortcut = value;
                OnPropertyChanged("DesktopShortcut");
            }
        }

	    public bool StartMenu
	    {
	        get { return _startMenu; }
	        set
	        {
	            if (value == _startMenu) return;
	            _startMenu = value;
	            OnPropertyChanged("StartMenu");
	        }
	    }

		public bool SendStat
		{
			get { return _sendStat; }
			set
			{
				if ( value == _sendStat ) return;
				_sendStat = value;
				OnPropertyChanged( "SendStat" );
			}
		}


        public string SendStatText
		{
            get
            {
                return string.Format(DTLocalization.GetString(4970), "DAEMON Tools Lite");
            }
		}

	    public bool WinGadget
	    {
	        get { return _winGadget; }
	        set
	        {
                if (value == _winGadget) return;
	            _winGadget = value;
	            OnPropertyChanged("WinGadget");
	        }
	    }

        public bool IsWinGadgetVisible
        {
            // The gadget option is hidden on Windows 8 or later.
            get { return !UACHelper.IsWindows8OrHigher(); }
        }

        public BindingList<ImageExtension> ImageExtensions
        {
            get { return _imageExtensions; }
        }

        public BindingList<ImageExtension> ArchExtensions
        {
            get { return _archExtensions; }
        }

        public BindingList<ImageExtension> DiskExtensions
        {
            get { return _diskExtensions; }
        }

        /// <summary>
        /// Builds the association string in image, archive, then disk order, for example
        /// "mdx:0,mds:1,...,vdi:0", in the same form that UpdateFileAssociations parses.
        /// </summary>
        public string Associations
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                
                ConvertAssocExtToString(sb, _imageExtensions);
                ConvertAssocExtToString(sb, _archExtensions);
                ConvertAssocExtToString(sb, _diskExtensions);

                // Each entry ends with a comma, so the last character is dropped; this needs at
                // least one entry, and CreateExtLists fills all three lists.
                sb.Remove(sb.Length - 1, 1);

                return sb.ToString();
            }
        }

        private void ConvertAssocExtToString(StringBuilder str, BindingList<ImageExtension> list)
        {
            foreach (var ext in list)
            {
                // Writes "name:1," for a checked extension and "name:0," for an unchecked one.
                str.AppendFormat("{0}:{1},", ext.ExtName, ext.Checked ? "1" : "0");
            }
        }

        /// <summary>
        /// Creates fresh lists with every entry unchecked; UpdateFileAssociations sets the real
        /// states afterwards.
        /// </summary>
        void CreateExtLists()
        {
            _imageExtensions = new BindingList<ImageExtension>();
            _imageExtensions.Add(new ImageExtension("mdx"));
            _imageExtensions.Add(new ImageExtension("mds"));
            _imageExtensions.Add(new ImageExtension("mdf"));
            _imageExtensions.Add(new ImageExtension("iso"));
            _imageExtensions.Add(new ImageExtension("wv"));
            _imageExtensions.Add(new ImageExtension("img"));
            _imageExtensions.Add(new ImageExtension("ccd"));
            _imageExtensions.Add(new ImageExtension("isz"));
            _imageExtensions.Add(new ImageExtension("cdi"));
            _imageExtensions.Add(new ImageExtension("b5t"));
            _imageExtensions.Add(new ImageExtension("b6t"));
            _imageExtensions.Add(new ImageExtension("bwt"));
            _imageExtensions.Add(new ImageExtension("nrg"));
            _imageExtensions.Add(new ImageExtension("bin"));
            _imageExtensions.Add(new ImageExtension("daa"));
            _imageExtensions.Add(new ImageExtension("uif"));
            _imageExtensions.Add(new ImageExtension("cue"));

            _archExtensions = new BindingList<ImageExtension>();
            _archExtensions.Add(new ImageExtension("zip"));
            _archExtensions.Add(new ImageExtension("7z"));
            _archExtensions.Add(new ImageExtension("rar"));
            _archExtensions.Add(new ImageExtension("wim"));

            _diskExtensions = new BindingList<ImageExtension>();
            _diskExtensions.Add(new ImageExtension("vhd"));
            _diskExtensions.Add(new ImageExtension("tc"));
            _diskExtensions.Add(new ImageExtension("hc"));
            _diskExtensions.Add(new ImageExtension("iscsi"));
            _diskExtensions.Add(new ImageExtension("vmdk"));
            _diskExtensions.Add(new ImageExtension("vdi"));
        }

        public ObservableCollection<Language> Languages { get; set; }

        public Language ActiveLanguage 
        {
            get 
            {
                return _activeLanguage;
            }
            set
            {
                // Setting the same language again skips the save and the global change event.
                if (_activeLanguage == value) 
                    return;
                
                _activeLanguage = value;
                // Saves before raising the change so that listeners who re-read localized text get
                // the new language.
                SaveLanguage();
                OnPropertyChanged("ActiveLanguage");
            }
        }

        void SaveLanguage()
        {
            _localizationManager.SetActiveLanguage(ActiveLanguage);
            // Raises the app-wide language event, which also refreshes SendStatText through the
            // handler set in the constructor.
            TranslationManager.Instance.OnLanguageChanged();
        }

        void InitLanguages()
        {
            Languages = new ObservableCollection<Language>();

            int count = _localizationManager.GetLanguagesCount();
            for (int i = 0; i < count; i++)
            {
                Languages.Add(_localizationManager.GetLanguage(i));
            }

            // Sets the field rather than the property, so loading the current language does not
            // save it or raise a language change.
            _activeLanguage = _localizationManager.GetActiveLanguage();
        }

		#region Commands

		public ICommand BrowseCommand
		{
			// Created on first use and always allowed to run.
			get { return _browse ?? (_browse = new RelayCommand(Browse, () => true)); }
		}

		//make sure if folder contain "DAEMON Tools Lite" in path
		string AddProductNameFolder(string folder)
		{
			string productName = "DAEMON Tools Lite".ToLower();
			// Case-insensitive suffix check. The path must be longer than the name, so a path
			// equal to the name alone still gets it appended.
			if (folder.Length > productName.Length && folder.ToLower().Substring(folder.Length - productName.Length) == productName)
				return folder;

			// For example, a chosen "C:\Programs" gets the product folder added as a subfolder.
			return folder + "\\DAEMON Tools Lite";
		}

		private void Browse()
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			// Cancelling the dialog leaves InstallFolder as it is.
			if ( dialog.ShowDialog() == DialogResult.OK )
				InstallFolder = AddProductNameFolder(dialog.SelectedPath);
		}

		#endregion

		#region Fields
		private string _installFolder;
		private bool _desktopShortcut;
	    private bool _startMenu;
		private bool _sendStat;
	    private bool _winGadget;

	    private bool _isInstallFolderValid;

        BindingList<ImageExtension> _imageExtensions;
        BindingList<ImageExtension> _archExtensions;
        BindingList<ImageExtension> _diskExtensions;

		private RelayCommand _browse;

        Language _activeLanguage = null;
        private LocalizationManager _localizationManager = LocalizationManager.Instance;
        #endregion
	}
}
