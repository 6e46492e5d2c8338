/*
 * Shows a series of offers from OffersHelper.Instance inside a Grid that the view supplies on
 * load. On accept, decline or first load, the current offer's window is destroyed and
 * CreateNextOffer is called until an offer's InitAddsWindow succeeds. When no offers remain, free
 * activation runs and the wizard moves to Install. Button texts and the subheader come from the
 * current offer, falling back to localized defaults when reading them throws, such as when there
 * is no offer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JalraLia.NET.Common.Localization;
using IxlaVex.Offers;
using IxlaVex.Utils;
using IxlaVex.ViewModel.Base;

namespace IxlaVex.ViewModel.Pages
{
	internal class OfferPageVM : WizardPage
	{
		/// <summary>
		/// Set in OnPageLoaded and used by every init and destroy call, so it is null until the
		/// page has loaded.
		/// </summary>
		private Grid offerGrid;

		public bool IsHideDTHeader => OffersHelper.Instance?.CurrentOffer?.HideDTHeader ?? false;

		public OfferPageVM(BaseWizard wizard) : base(wizard)
		{
		}

		public override string PageName => "Offer";

		protected override void NavigateToNextPage()
		{
			if (OffersHelper.Instance.CurrentOffer == null)
			{
				return;
			}

			OffersHelper.Instance.CurrentOffer.IsAccepted = true;

			// An offer with several screens handles accept itself; the page moves on only when
			// that offer has none left.
			if (OffersHelper.Instance.CurrentOffer.GoToNextOffer()) return;

			OffersHelper.Instance.CurrentOffer.DestroyAddsWindow(offerGrid);

			// For example, if offer B fails to init it is destroyed and C is tried; if C succeeds,
			// the page stays on C.
			while (OffersHelper.Instance.CreateNextOffer())
			{
				if (InitAddsWindow(offerGrid)) return;

				OffersHelper.Instance.CurrentOffer?.DestroyAddsWindow(offerGrid);
			}

			GoToInstallPage();
		}

		private void GoToInstallPage()
		{
			SetupHlpLib.ActivateFree();
			_wizard.NavigateTo("Install");
		}

		#region Properties
		public override string OfferSubheader
		{
			get
			{
				try
				{
					// A null CurrentOffer throws here, and the catch falls through to the
					// localized default.
					return OffersHelper.Instance.CurrentOffer.OfferSubheader;
				}
				catch (Exception){}

				return DTLocalization.GetString("Checkbox_ClickHere");
			}
		}

		public void OnPageLoaded(Grid contentGrid)
		{
			offerGrid = contentGrid;
			OnPropertyChanged(nameof(CancelButtonText));
			OnPropertyChanged(nameof(NextButtonText));
			OnPropertyChanged(nameof(OfferSubheader));
			OnPropertyChanged(nameof(IsCancelButtonSameColor));

			// The do-while tries the current offer first, before any new one is created.
			do
			{
				if (InitAddsWindow(offerGrid)) return;

				OffersHelper.Instance.CurrentOffer?.DestroyAddsWindow(offerGrid);
			}
			while (OffersHelper.Instance.CreateNextOffer());

			GoToInstallPage();
		}

		private bool InitAddsWindow(Grid contentGrid)
		{
			if (OffersHelper.Instance.CurrentOffer == null)
			{
				return false;
			}

			if (!OffersHelper.Instance.CurrentOffer.InitAddsWindow(contentGrid))
			{
				return false;
			}

			// These notices are raised after each successful init, so the bound buttons, subheader
			// and header show the new offer.
			OnPropertyChanged(nameof(NextButtonText));
			OnPropertyChanged(nameof(CancelButtonText));
			OnPropertyChanged(nameof(OfferSubheader));
			OnPropertyChanged(nameof(IsHideDTHeader));

			return true;
		}

		public void OnPageUnloaded()
		{
			OffersHelper.Instance.CurrentOffer?.DestroyAddsWindow(offerGrid);
		}

		/// <summary>
		/// With no offer, go straight to install. The close button or a craExit result uses the
		/// base cancel. If the decline is handled by the offer, it stays on screen; otherwise the
		/// next offers are tried.
		/// </summary>
		public override void OnCancel(bool byCloseButton)
		{
			if (OffersHelper.Instance.CurrentOffer == null)
			{
				GoToInstallPage();
				return;
			}

			var returnAction = OffersHelper.Instance.CurrentOffer.OnGuiCancel();

			// The close button or a craExit result goes to base cancel, and OnGuiCancel has
			// already been called either way.
			if (byCloseButton || returnAction == CancelReturnAction.craExit)
			{
				base.OnCancel(byCloseButton);
				return;
			}

			// A true result means the offer keeps control and the page stays as it is.
			if (OffersHelper.Instance.CurrentOffer.OnDeclineOffer()) return;

			OffersHelper.Instance.CurrentOffer?.DestroyAddsWindow(offerGrid);

			while (OffersHelper.Instance.CreateNextOffer())
			{
				if (InitAddsWindow(offerGrid)) return;

				OffersHelper.Instance.CurrentOffer?.DestroyAddsWindow(offerGrid);
			}

			GoToInstallPage();
		}

		public string NextButtonText
		{
			get
			{
				try
				{
					return OffersHelper.Instance.CurrentOffer.NextButtonText;
				}
				catch (Exception){}

				return DTLocalization.GetString("Download");
			}
		}

		public string CancelButtonText
		{
			get
			{
				try
				{
					return OffersHelper.Instance.CurrentOffer.CancelButtonText;
				}
				catch (Exception){}

				return DTLocalization.GetString("Cancel");
			}
		}

		public bool IsCancelButtonSameColor => OffersHelper.Instance?.CurrentOffer?.IsCancelButtonSameColor ?? false;

		public bool IsBackButtonVisible => true;
		#endregion
	}
}
