using System.Windows;

namespace IxlaVex.ViewModel.Base
{
    /// <summary>
    /// One wizard page: its view with the model set as the view's DataContext.
    /// </summary>
    internal class WizardPageViewAndModel
    {
        // Kept as object so that the wizard and its page models load where WPF is absent.
        private readonly object _view;

        public WizardPageViewAndModel(FrameworkElement view, WizardPage model)
        {
            _view = view;
            Model = model;
            view.DataContext = model;
        }

        public FrameworkElement View => (FrameworkElement)_view;

        public WizardPage Model { get; }
    }
}
