using DTClient.ViewModel.ImageCatalog.Base;

namespace DTClient.ViewModel.ImageCatalog.Items
{
    /// <summary>
    /// The list of iSCSI servers.
    /// </summary>
    public class ISCSIListViewModel : ListViewModel
    {
        public ISCSIListViewModel()
        {
            ItemsModel = ISCSIItem.CreateRoot();
            ParentItemsModel = ItemsModel;
        }

        /// <summary>
        /// A server chosen in the list is shown selected among the servers.
        /// </summary>
        public override void UpdateListView(ItemModel item)
        {
            if (item != null && !item.IsRoot && item.Parent != null)
            {
                ParentItemsModel = item.Parent;
                return;
            }
            base.UpdateListView(item);
        }

        /// <summary>
        /// The servers are read again each time the list is shown.
        /// </summary>
        public override void OnShow()
        {
            ItemsModel.Refresh();
        }
    }
}
