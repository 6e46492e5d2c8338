using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DTClient.ViewModel.ImageCatalog.Base;
using JalraLia.NET.Common.Utils.Clases;

namespace DTClient.View.ImageCatalog
{
    /// <summary>
    /// The catalog's command buttons and its folder tree; Up and Down move the tree selection
    /// through BaseCatalogVM, wrapping at the ends.
    /// </summary>
    public partial class CatalogTreeView : UserControl
    {
        public CatalogTreeView()
        {
            InitializeComponent();
            // The catalog's commands do not announce when they become available, so the buttons
            // ask again after each selection and after each command.
            ItemModel.SelectedInTree += item => RequeryCommands();
            ListViewModel.SelectedInTree += list => RequeryCommands();
            CommandsPanel.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => RequeryCommands()), true);
        }

        private void RequeryCommands()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var button in CommandsPanel.Children.OfType<Button>())
                    (button.Command as RelayCommand)?.FireCanExecuteChanged();
            }));
        }

        private void CatalogTree_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var catalog = DataContext as BaseCatalogVM;
            if (catalog == null || e.OriginalSource is TextBox)
                return;
            if (e.Key == Key.Up)
            {
                catalog.SelectPrevious();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                catalog.SelectNext();
                e.Handled = true;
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
