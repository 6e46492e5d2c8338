using System.Windows.Controls;

namespace JalraLia.NET.Common.View.Controls
{
    /// <summary>Message, icon, "do not remind" checkbox and buttons of MessageBoxWithDoNotShowLogic, bound to the window.</summary>
    public partial class DoNotShowLogicControl : UserControl
    {
        public DoNotShowLogicControl()
        {
            InitializeComponent();
        }
    }
}
