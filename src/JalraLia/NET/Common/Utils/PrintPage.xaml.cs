using System.Windows;
using System.Windows.Controls;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// One printed page of PrintHelper: the content inside the page margin, the header and the
    /// footer in the margin above and below it.
    /// </summary>
    public partial class PrintPage : UserControl
    {
        public PrintPage()
        {
            InitializeComponent();
        }

        public Thickness PageMargin
        {
            get => PageContent.Margin;
            set => PageContent.Margin = value;
        }
    }
}
