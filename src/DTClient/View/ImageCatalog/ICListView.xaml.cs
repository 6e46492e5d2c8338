using System;
using System.Windows.Controls;
using System.Windows.Input;
using DotNetCommon;
using DTClient.ViewModel.ImageCatalog.Base;

namespace DTClient.View.ImageCatalog
{
    /// <summary>
    /// The image catalog list: the open folder's entries, the selection kept in the view model's
    /// SelectedItems, a double click opening a folder or mounting an image.
    /// </summary>
    public partial class ICListView : UserControl
    {
        public ICListView()
        {
            InitializeComponent();
            // The view mode box offers every value of the enum, in declaration order.
            ViewModeBox.ItemsSource = Enum.GetValues(typeof(BaseApp.ICView));
        }

        private ICBaseListViewModel ViewModel
        {
            get { return DataContext as ICBaseListViewModel; }
        }

        private void ItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events can come before the DataContext is set; nothing is recorded then.
            if (ViewModel == null)
                return;
            // Removals are applied before additions, so an item reported as both removed and added
            // in one event stays selected.
            foreach (var item in e.RemovedItems)
                ViewModel.SelectedItems.Remove(item as ICBaseItem);
            foreach (var item in e.AddedItems)
            {
                // The Contains check keeps SelectedItems free of duplicates; entries that are not
                // ICBaseItem are skipped.
                if (item is ICBaseItem && !ViewModel.SelectedItems.Contains((ICBaseItem)item))
                    ViewModel.SelectedItems.Add((ICBaseItem)item);
            }
        }

        private void ItemsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ItemsList.SelectedItem as ICBaseItem;
            if (item == null)
                return;
            // A folder opens by becoming the selected tree node; any other entry is mounted
            // instead.
            if (item.IsTreeItem)
            {
                item.IsSelectedInTree = true;
            }
            else
            {
                item.MountImage(false, true, false);
            }
        }
    }
}
