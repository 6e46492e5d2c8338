/*
 * A single wizard object that builds the installer's page sequence and handles serial activation
 * results. CreatePages registers each page view with its model, and every model gets the shared
 * Instance. ShowSerialActivationError moves the wizard to a page chosen by a status code, pushing
 * entries onto the base class's _history first so that back navigation has somewhere to return to.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using IxlaVex.ViewModel.Base;
using IxlaVex.ViewModel.Pages;

namespace IxlaVex.ViewModel
{
    internal class InstallerWizard : BaseWizard
    {
        private InstallerWizard()
        {

        }

        /// <summary>
        /// Lazily creates the one wizard on first access; the private constructor keeps other code
        /// from making a second one.
        /// </summary>
        public static InstallerWizard Instance
        {
            get
            {
                if (_instance == null) _instance = new InstallerWizard();
                return _instance;
            }
        }

        private static InstallerWizard _instance;

        public void ShowSerialActivationError(string licenseStatus)
        {
            try
            {
                // Puts the welcome page on the history stack. First throws if no such page exists;
                // that exception is swallowed and nothing is pushed.
                _history.Push(Pages.First(item => item.Model is WelcomePageVM));
            }
            catch (System.Exception)
            {
            }

            // For "1" or "2", the wizard shows the serial entry page, and its offer text is filled
            // in after a delay.
            if (licenseStatus == "1" || licenseStatus == "2")
            {
                WizardPageViewAndModel page = Pages.FirstOrDefault(item => item.Model is EnterSerialPageVM);
                CurrentPage = page;

                // The timer ticks once after 1.8 seconds on the UI thread; the handler stops it,
                // so SetOffersText runs a single time with the captured status.
                DispatcherTimer timer = new DispatcherTimer{ Interval = TimeSpan.FromSeconds(1.8)};
                timer.Tick += (sender, args) =>
                {
                    (page.Model as EnterSerialPageVM).SetOffersText(licenseStatus);
                    timer.Stop();
                };
                timer.Start();   
            }
            else if(licenseStatus == "10" || licenseStatus == "18" || licenseStatus == "19")
            {
                WizardPageViewAndModel page = Pages.FirstOrDefault(item => item.Model is EnterSerialPageVM);
                CurrentPage = page;
                (page.Model as EnterSerialPageVM).IsLicenseOfferExist = true;

                DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1.8) };
                timer.Tick += (sender, args) =>
                {
                    (page.Model as EnterSerialPageVM).SetOffersText(licenseStatus);
                    timer.Stop();
                };
                timer.Start();
            }
            else
            {
                // Any other status pushes the serial entry page to history and shows the
                // activation page, so going back from there returns to serial entry.
                _history.Push(Pages.FirstOrDefault(item => item.Model is EnterSerialPageVM));
                CurrentPage = Pages.FirstOrDefault(item => item.Model is DTNetActivationVM);
            }
        }

        protected override void CreatePages()
        {
            // Base pages are added first, then these nine in the listed order, from welcome
            // through finish.
            base.CreatePages();

            pages.Add(new WizardPageViewAndModel(new View.WelcomePageView(), new WelcomePageVM(Instance)));
            pages.Add(new WizardPageViewAndModel(new View.OfferPageView(), new OfferPageVM(Instance)));
            pages.Add(new WizardPageViewAndModel(new View.ReleaseNotesPageView(), new ReleaseNotesPageVM(Instance)));
            pages.Add(new WizardPageViewAndModel(new View.EnterSerialPageView(), new EnterSerialPageVM(Instance)));
            pages.Add(new WizardPageViewAndModel(new View.DTNetActivationPageView(), new DTNetActivationVM(Instance)));
            pages.Add(new WizardPageViewAndModel(new View.LicensePageView(), new LicensePageVM(Instance)));
            pages.Add(new WizardPageViewAndModel(new View.ConfigurePageView(), new ConfigurePageVM(Instance)));
            pages.Add(new WizardPageViewAndModel(new View.InstallPageView(), new InstallPageVM(Instance)));
            pages.Add(new WizardPageViewAndModel(new View.FinishPageView(), new FinishPageVM(Instance)));
        }
    }
}
