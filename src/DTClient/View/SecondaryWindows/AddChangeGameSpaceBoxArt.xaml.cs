using DTClient.ViewModel.SecondaryWindows;
using JalraLia.NET.Common.View.SecondaryWindows.Base;

namespace DTClient.View.SecondaryWindows
{
    /// <summary>
    /// The box art window of an image: its title, the picture (default or a custom file) and how
    /// the picture fills the icon.
    /// </summary>
    public partial class AddChangeGameSpaceBoxArt : BaseSecondaryWindow
    {
        public AddChangeGameSpaceBoxArt(AddChangeGameSpaceBoxArtVM viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
