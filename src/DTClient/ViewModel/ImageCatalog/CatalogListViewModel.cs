using DTClient.ViewModel.ImageCatalog.Base;

namespace DTClient.ViewModel.ImageCatalog
{
    /// <summary>
    /// The image catalog screen's view model, one for the program.
    /// </summary>
    public class CatalogListViewModel : BaseCatalogVM
    {
        private static CatalogListViewModel _instance;

        public static CatalogListViewModel Instance
        {
            get { return _instance ?? (_instance = new CatalogListViewModel()); }
        }

        private CatalogListViewModel()
        {
            // Selecting a list or an item in the tree shows it; a mount change shows on its image.
            ListViewModel.SelectedInTree += UpdateListView;
            ItemModel.SelectedInTree += UpdateListView;
            DotNetCommon.Utils.EngineHelper.DaemonEngine.ImageMountStateChanged += DTLiteUltraBaseApp.OnImageMountStateChanged;
        }
    }
}
