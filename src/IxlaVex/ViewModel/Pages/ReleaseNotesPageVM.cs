/*
 * Shows release notes fetched as JSON by ConnectionChecker.GetNotes, converted to XML by the JSON
 * reader factory and split into what's-new and bug-fix lists. If the fetch or parse fails, or
 * success is not "true", showing the page redirects to Offer; Next also goes to Offer. A language
 * change fetches again with force set. Each list's visibility flag follows its item count and is
 * raised again whenever the list is replaced.
 */
using DotNetCommon.Utils;
using JalraLia.NET.Common.Localization;
using IxlaVex.ViewModel.Base;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using IxlaVex.Utils;

namespace IxlaVex.ViewModel.Pages
{
	// ReSharper disable once UnusedMember.Global
	class ReleaseNotesPageVM : WizardPage
	{
		private ObservableCollection<string> whatsNewItems = new ObservableCollection<string>();
		private ObservableCollection<string> bugFixesItems = new ObservableCollection<string>();

		public ReleaseNotesPageVM(BaseWizard wizard) : base(wizard)
		{
			// Fetches again with force on each language change; the result is ignored here.
			TranslationManager.Instance.LanguageChanged += (o, e) => GetNotes(true);
		}

		#region Properties
		public string NextButtonText => DTLocalization.GetString("OK");
		public string CancelButtonText => DTLocalization.GetString("Cancel");

		public override string PageName => "ReleaseNotes";

		public override bool OnShowPage(string navigateFrom)
		{
			if (!GetNotes())
			{
				_wizard.NavigateTo("Offer");
				// Returns false after redirecting, so this page is not the one shown.
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets release notes from host.
		/// </summary>
		/// <returns>True if JSON contains 'success' attribute with 'true' value; otherwise, False.</returns>
		private bool GetNotes(bool force = false)
		{
			var notesJSON = ConnectionChecker.GetNotes(force);

			if (string.IsNullOrWhiteSpace(notesJSON))
			{
				return false;
			}

			try
			{
				// The lists are cleared first, so a parse that fails later leaves no notes from an
				// earlier call.
				BugFixesItems.Clear();
				WhatsNewItems.Clear();

				byte[] byteArray = Encoding.UTF8.GetBytes(notesJSON);

				// The JSON reader maps each object member to an element with the member's name,
				// and array entries become child elements, which Elements() then enumerates.
				XElement xmlNotes = XElement.Load(
					JsonReaderWriterFactory.CreateJsonReader(byteArray, new XmlDictionaryReaderQuotas())
				);

				// A missing "success" element makes Element return null and .Value throw, and the
				// catch turns that into a false result.
				if (xmlNotes.Element("success").Value == "true")
				{
					XElement notesData = xmlNotes.Element("data");
					var bugfixes = notesData.Element("bugsfix").Elements();
					ObservableCollection<string> tempCollection = new ObservableCollection<string>();
					foreach (XElement e in bugfixes)
					{
						tempCollection.Add(e.Value);
					}
					// Assigning a new collection, rather than filling the bound one, raises both
					// change notices through the setter.
					BugFixesItems = tempCollection;

					var whatsNews = notesData.Element("whatsnew").Elements();
					tempCollection = new ObservableCollection<string>();
					foreach (XElement e in whatsNews)
					{
						tempCollection.Add(e.Value);
					}
					WhatsNewItems = tempCollection;

					return true;
				}
			}
			catch(System.Exception){}

			return false;
		}

		protected override void NavigateToNextPage()
		{
			_wizard.NavigateTo("Offer");
		}

		public string WhatsNewTitle => DTLocalization.GetString("ReleaseNotes_WhatsNew");

		public ObservableCollection<string> WhatsNewItems
		{
			get
			{
				return whatsNewItems;
			}
			set
			{
				if (whatsNewItems == value)
				{
					return;
				}

				whatsNewItems = value;
				OnPropertyChanged(nameof(WhatsNewItems));
				OnPropertyChanged(nameof(IsWhatsNewVisible));
			}
		}

		public ObservableCollection<string> BugFixesItems
		{
			get
			{
				return bugFixesItems;
			}
			set
			{
				if (bugFixesItems == value)
				{
					return;
				}

				bugFixesItems = value;
				OnPropertyChanged(nameof(BugFixesItems));
				OnPropertyChanged(nameof(IsBugFixesVisible));
			}
		}

		/// <summary>
		/// Follows the item count, and the BugFixesItems setter raises this notice whenever the
		/// list is replaced.
		/// </summary>
		public bool IsBugFixesVisible => BugFixesItems.Count > 0;

		public bool IsWhatsNewVisible => WhatsNewItems.Count > 0;
		#endregion
	}
}
