using System.Windows;

namespace IxlaVex.ViewModel.Base
{
    /// <summary>
    /// One wizard page: its view with the model set as the view's DataContext.
    /// </summary>
    internal class WizardPageViewAndModel
    {
        public WizardPageViewAndModel(FrameworkElement view, WizardPage model)
        {
            View = view;
            Model = model;
            View.DataContext = model;
        }

        public FrameworkElement View { get; }

        public WizardPage Model { get; }
    }
}
