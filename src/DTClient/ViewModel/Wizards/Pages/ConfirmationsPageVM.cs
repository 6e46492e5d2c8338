using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon;
using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.ViewModel.Wizards.Pages.Preferences;

namespace DTClient.ViewModel.Wizards.Pages
{
    /// <summary>
    /// Confirmations preferences page: the message boxes with "do not remind" that are stored under
    /// Config\Confirmations, each shown again when ticked.
    /// </summary>
    internal sealed class ConfirmationsPageVM : PreferencesPageBase
    {
        public ConfirmationsPageVM(DTWizardBase wizard) : base(wizard)
        {
            Confirmations = new ObservableCollection<ConfirmationItem>();
        }

        public ObservableCollection<ConfirmationItem> Confirmations { get; private set; }

        public override Visibility PreviousButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility MainWindowButtonVisibility
        {
            get { return Visibility.Collapsed; }
        }

        public override void SetInitialValues()
        {
            base.SetInitialValues();
            // Cleared first, so reading the values again does not duplicate rows.
            Confirmations.Clear();
            foreach (var confirmation in BaseApp.UserPreferencesManager.GetConfirmations())
            {
                // Key is the stored name, Value whether the confirmation is shown.
                var item = new ConfirmationItem(confirmation.Key, confirmation.Value);
                // Any tick makes the page raise NextIsEnabled again.
                item.PropertyChanged += (s, e) => OnPropertyChanged("NextIsEnabled");
                Confirmations.Add(item);
            }
        }

        public override bool IsAnyOptionChanged()
        {
            // Changed means different from the value read, so ticking and then unticking again
            // counts as no change.
            return Confirmations.Any(item => item.IsShown != item.IsShownOld);
        }

        public override bool Apply()
        {
            // Only changed items are written; the result is always true.
            foreach (var item in Confirmations.Where(item => item.IsShown != item.IsShownOld))
            {
                BaseApp.UserPreferencesManager.SetConfirmation(item.Name, item.IsShown);
            }
            return true;
        }
    }

    /// <summary>
    /// A confirmation by its registry name, whether it is shown and whether it was when the page
    /// read it.
    /// </summary>
    internal sealed class ConfirmationItem : NotifyPropertyChangedObject
    {
        private bool _isShown;

        public ConfirmationItem(string name, bool isShown)
        {
            Name = name;
            // Both start at the stored value; IsShownOld is never changed afterwards, so it is the
            // reference for IsAnyOptionChanged.
            _isShown = IsShownOld = isShown;
        }

        public string Name { get; private set; }

        public bool IsShownOld { get; private set; }

        public bool IsShown
        {
            get { return _isShown; }
            set
            {
                // PropertyChanged is raised only on a real change.
                if (_isShown == value)
                    return;
                _isShown = value;
                OnPropertyChanged("IsShown");
            }
        }
    }
}
