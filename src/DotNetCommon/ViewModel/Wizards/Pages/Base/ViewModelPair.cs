using System.Windows.Controls;

namespace DotNetCommon.ViewModel.Wizards.Pages.Base
{
    /// <summary>A view and the view model it shows.</summary>
    public class ViewModelPair<TView, TModel>
    {
        public ViewModelPair(TView view, TModel model)
        {
            View = view;
            Model = model;
        }

        public TView View { get; set; }
        public TModel Model { get; set; }
    }

    /// <summary>A user control and the view model it shows.</summary>
    public class ViewModelPair<TModel> : ViewModelPair<UserControl, TModel>
    {
        public ViewModelPair(UserControl view, TModel model) : base(view, model)
        {
        }
    }
}
