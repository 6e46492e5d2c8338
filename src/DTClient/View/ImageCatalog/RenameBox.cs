using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DTClient.ViewModel.ImageCatalog.Base;

namespace DTClient.View.ImageCatalog
{
    /// <summary>
    /// The box a catalog entry's name is edited in (its DataContext is the ItemModel), in the tree
    /// and in the list: shown, it takes the focus; Enter keeps the typed name, Escape puts the old
    /// one back, and either of them or leaving the box ends the edit.
    /// </summary>
    public class RenameBox : TextBox
    {
        public RenameBox()
        {
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible)
                {
                    Focus();
                    SelectAll();
                }
            };
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            ((ItemModel)DataContext).IsEditingInTree = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                if (e.Key == Key.Enter)
                    GetBindingExpression(TextProperty)?.UpdateSource();
                else
                    GetBindingExpression(TextProperty)?.UpdateTarget();
                ((ItemModel)DataContext).IsEditingInTree = false;
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
