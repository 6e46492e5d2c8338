using System.Windows;

namespace JalraLia.NET.Common.DSBaseWindow
{
    /// <summary>
    /// A main window that owns the secondary windows opened over it.
    /// </summary>
    public class PositionStateRememberingWindow : Window
    {
        /// <summary>Drops a child window (for instance a message box that was never shown) from the owned windows.</summary>
        public void RemoveChildWindow(Window child)
        {
            if (child != null && child.Owner == this)
                child.Owner = null;
        }
    }
}
