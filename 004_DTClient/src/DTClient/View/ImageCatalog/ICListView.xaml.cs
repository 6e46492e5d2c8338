using System;
using System.Windows;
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
            ViewModeBox.ItemsSource = Enum.GetValues(typeof(BaseApp.ICView));
        }

        private ICBaseListViewModel ViewModel
        {
            get { return DataContext as ICBaseListViewModel; }
        }

        private void ItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel == null)
                return;
            foreach (var item in e.RemovedItems)
                ViewModel.SelectedItems.Remove(item as ICBaseItem);
            foreach (var item in e.AddedItems)
            {
                if (item is ICBaseItem && !ViewModel.SelectedItems.Contains((ICBaseItem)item))
                    ViewModel.SelectedItems.Add((ICBaseItem)item);
            }
        }

        private void ItemsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ItemsList.SelectedItem as ICBaseItem;
            if (item == null)
                return;
            if (item.IsTreeItem)
            {
                item.IsSelectedInTree = true;
            }
            else
            {
                item.MountImage(false, true, false);
            }
        }

        private void NameBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((ItemModel)((FrameworkElement)sender).DataContext).IsEditingInTree = false;
        }

        private void NameBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                var box = (TextBox)sender;
                // Enter keeps the typed name, Escape puts the old one back before the box closes.
                if (e.Key == Key.Enter)
                    box.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                else
                    box.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
                ((ItemModel)box.DataContext).IsEditingInTree = false;
                e.Handled = true;
            }
        }

        private void NameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var box = (TextBox)sender;
            if (box.IsVisible)
            {
                box.Focus();
                box.SelectAll();
            }
        }
    }
}
