/*
 * Renders a WPF element's current on-screen appearance into a bitmap the size of its laid-out
 * area.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JalraLia.NET.Common.Utils.ExtensionMethods
{
    public static class FraneworkElementExtensions
    {
        public static RenderTargetBitmap CopyAsBitmap ( this FrameworkElement frameworkElement )
        {
            // The cast truncates, so an element 0.7 units wide gives width 0 and the method
            // returns null.
            int width = ( int ) frameworkElement.ActualWidth;
            int height = ( int ) frameworkElement.ActualHeight;

            if ( width == 0 || height == 0 )
                return null;

            // At 96 DPI one device-independent unit maps to one pixel, so the bitmap matches
            // ActualWidth by ActualHeight.
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap ( width , height , 96 , 96 , PixelFormats.Pbgra32 );
            renderTargetBitmap.Render ( frameworkElement );

            return renderTargetBitmap;
        }
    }
}
