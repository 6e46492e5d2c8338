using System.Collections.ObjectModel;
using System.Windows.Input;
using JalraLia.NET.Common.Utils.Clases;

namespace DotNetCommon.Licensing
{
    /// <summary>
    /// The licence page: the product version, whether an update is out, and each feature with its
    /// state and its Try and Buy commands.
    /// </summary>
    public class LicenseViewModel : NotifyPropertyChangedObject
    {
        private RelayCommand<string> _tryFeatureCommand;
        private RelayCommand<string> _buyFeatureCommand;

        public LicenseViewModel()
        {
            Features = new ObservableCollection<Feature>();
        }

        public ObservableCollection<Feature> Features { get; private set; }

        public string ProductVersion
        {
            get { return BaseApp.m_ProductVersionString; }
        }

        public bool IsUpdateAvailable
        {
            get { return BaseApp.IsUpdateAvailable(); }
        }

        /// <summary>
        /// What the licence server answered to the last update check, or why the check failed.
        /// </summary>
        public string UpdateCheckMessage
        {
            get { return BaseApp.m_License.UpdateCheckMessage; }
        }

        public bool IsFeatureActivated(string featureGuid)
        {
            return BaseApp.IsFeatureActivated(featureGuid);
        }

        /// <summary>
        /// Shows the features of the last licence answer.
        /// </summary>
        public void RefreshFeatures()
        {
            Features.Clear();
            foreach (Feature feature in BaseApp.m_License.GetFeatures())
            {
                Features.Add(feature);
            }
        }

        /// <summary>
        /// recheck asks the licence side again; its answer refreshes the page when it arrives.
        /// </summary>
        public void RefreshFeatures(bool recheck)
        {
            RefreshFeatures();
            if (recheck)
            {
                BaseApp.m_License.CheckLicenseAsync();
            }
        }

        public void RefreshLicenseInfo()
        {
            OnPropertyChanged("ProductVersion");
            OnPropertyChanged("IsUpdateAvailable");
            OnPropertyChanged("UpdateCheckMessage");
        }

        public ICommand TryFeatureCommand
        {
            get { return _tryFeatureCommand ?? (_tryFeatureCommand = new RelayCommand<string>(BaseApp.TryFeature, BaseApp.FeatureCanBeTrial)); }
        }

        public ICommand BuyFeatureCommand
        {
            get { return _buyFeatureCommand ?? (_buyFeatureCommand = new RelayCommand<string>(BaseApp.BuyFeature)); }
        }
    }
}
