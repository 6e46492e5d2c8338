/*
 * Abstract base for image catalog entries built on ItemModel. It adds size, format and
 * file-location members, plus commands that pass the item's ImagePath to wizards on the main
 * window's home model. Subclasses supply mounting and orphan removal.
 */
using System;
using System.Windows;
using System.Linq;
using System.Diagnostics;
using System.IO;
using JalraLia.NET.Common.Localization;
using DTClient.ViewModel.ImageCatalog.Base;
using DotNetCommon.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DTClient.ViewModel.ImageCatalog.Items;
using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.MainWindow;

namespace DTClient.ViewModel.ImageCatalog.Base
{
	public abstract class ICBaseItem : ItemModel
	{
		long _nSize;
		protected Localizable _formatLocalizable;

		public ICBaseItem()
			: base()
		{
			_formatLocalizable = new Localizable();
			// Any change to the localizable, including setting TranslationId below, re-raises
			// Size, Format and FormatLocalizable so bindings refresh together.
			_formatLocalizable.PropertyChanged += (sender, args) =>
			{
				OnPropertyChanged("Size");
				OnPropertyChanged("Format");
				OnPropertyChanged("FormatLocalizable");
			};
			_formatLocalizable.TranslationId = 0;
		}

		public abstract void RemoveOrphaned();
		public string ImageFileName
		{
			get
			{
				// Keeps only the text after the last backslash, so "C:\img\a.iso" gives "a.iso". A
				// path with no backslash comes back whole, and forward slashes are not split.
				return ImagePath.Split('\\').LastOrDefault();
			}
		}
		public string Size
		{
			get
			{
				return EngineHelper.GetFileSizeString(nSize);
			}
		}
		public long nSize
		{
			get
			{
				return _nSize;
			}
			set
			{
				// Unchanged values raise no notifications. A real change notifies both the raw
				// byte count and the formatted Size string.
				if (_nSize == value)
					return;

				_nSize = value;
				OnPropertyChanged("nSize");
				OnPropertyChanged("Size");
			}
		}
		public Localizable FormatLocalizable
		{
			get
			{
				return _formatLocalizable;
			}
		}
		public string Format
		{
			get
			{
				// A TranslationId of 0, as set in the constructor, means no format is known, so
				// the text is empty.
				if (_formatLocalizable.TranslationId > 0)
					return _formatLocalizable.ToString();
				else
					return "";
			}
		}
		public string LMT { get; set; }
		public abstract void MountImage(bool advancedMount = false, bool showWizard = true, bool fromSideBar = false);
		public void LocateImageFile()
		{
			try
			{
				// An existing file opens Explorer with it selected. A missing file or any
				// exception falls through to the error box below.
				if (new FileInfo(ImagePath).Exists)
				{
					Process.Start("Explorer.exe", $"/select,\"{ImagePath}\"");
					return;
				}
			}
			catch (Exception)
			{
			}

			DTMessageBox.Show(DTLocalization.GetString(4910), MessageBoxButton.OK, MessageBoxImage.Hand);
		}

		/// <summary>
		/// This and the three wizard methods below cast the main window's DataContext to
		/// DTLiteUltraMainWindowVM and hand ImagePath to its home model.
		/// </summary>
		public void BurnImage()
		{
			((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).HomeHost.Model.CreateBurnWizard(ImagePath);
		}

		public void EditImage()
		{
			((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).HomeHost.Model.CreateEditImageWizard(ImagePath, ProjectType.ImageEdit);
		}

		public void CreateRamFromVhd()
		{
			((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).HomeHost.Model.CreateRamWizard(ImagePath);
		}

		public void CreateBootableUSB()
		{
			((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).HomeHost.Model.CreateBootableUSBWizard(ImagePath);
		}
	}
}
