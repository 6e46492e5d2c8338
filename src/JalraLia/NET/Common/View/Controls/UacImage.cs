using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace JalraLia.NET.Common.View.Controls
{
    /// <summary>The Windows UAC shield, shown on buttons whose action needs administrator rights.</summary>
    public class UacImage : Image
    {
        public UacImage()
        {
            Source = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Shield.Handle, Int32Rect.Empty,
                BitmapSizeOptions.FromWidthAndHeight(16, 16));
            Width = 16;
            Height = 16;
        }
    }
}
