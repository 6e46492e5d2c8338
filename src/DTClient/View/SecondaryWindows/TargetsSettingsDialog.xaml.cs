using DTClient.ViewModel.ImageCatalog.Items;
using JalraLia.NET.Common.View.SecondaryWindows.Base;

namespace DTClient.View.SecondaryWindows
{
    /// <summary>
    /// The iSCSI servers kept by the client with the state of their targets.
    /// </summary>
    public partial class TargetsSettingsDialog : BaseSecondaryWindow
    {
        private readonly ISCSIItem _root;

        public TargetsSettingsDialog()
        {
            InitializeComponent();
            _root = ISCSIItem.CreateRoot();
            TargetsList.ItemsSource = _root.Children;
        }
    }
}
