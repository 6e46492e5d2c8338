using System.ComponentModel;
using System.Windows.Controls;
using DTClient.ViewModel.Wizards.Pages;

namespace DTClient.View.Wizards.Pages
{
    /// <summary>
    /// The Connection preferences page; its view model is ProxyPageVM. A PasswordBox cannot be
    /// bound, so the password is copied both ways here.
    /// </summary>
    public partial class ProxyPage : UserControl
    {
        public ProxyPage()
        {
            InitializeComponent();
            // Each new model gets a handler for its Password changes, and its current password is
            // copied into the box at once.
            DataContextChanged += (s, e) =>
            {
                var model = e.NewValue as INotifyPropertyChanged;
                if (model != null)
                {
                    model.PropertyChanged += (sender, args) =>
                    {
                        if (args.PropertyName == "Password")
                            ShowPassword();
                    };
                }
                ShowPassword();
            };
            Password.PasswordChanged += (s, e) =>
            {
                // The compare keeps the box and the model from copying the same value back and
                // forth.
                if (Model != null && Model.Password != Password.Password)
                    Model.Password = Password.Password;
            };
        }

        private ProxyPageVM Model
        {
            get { return DataContext as ProxyPageVM; }
        }

        private void ShowPassword()
        {
            // A null password shows as empty; an unchanged value is not written, so no
            // PasswordChanged follows.
            if (Model != null && Password.Password != (Model.Password ?? ""))
                Password.Password = Model.Password ?? "";
        }
    }
}
