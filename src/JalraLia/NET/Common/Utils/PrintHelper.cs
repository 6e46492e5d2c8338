/*
 * Turns a WPF element into a multi-page FixedDocument by slicing its rendered image vertically.
 * GetFixedDocument measures the element at unlimited size and asks the caller's delegate for slice
 * heights that fit the page content area. For each height it builds a PrintPage whose content is a
 * canvas painted by a VisualBrush showing that slice at the running vertical offset. Each page
 * sits at the printer's imageable origin inside a FixedPage sized to the dialog's printable area.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace JalraLia.NET.Common.Utils
{
    public static class PrintHelper
    {
        /// <summary>
        /// Receives the usable content height of a page and returns one slice height per page, in
        /// order.
        /// </summary>
        public delegate List<double> GetPageHeights(double maxHeight);

        /// <summary>
        /// Finds the size of the print document area in pixels
        /// </summary>
        public static Size GetPrintSize(PrintDialog printDialog)
        {
            // Only the extent is returned; the imageable area's origin offset is not included.
            var printCapabilities = printDialog.PrintQueue.GetPrintCapabilities(printDialog.PrintTicket);
            return new Size(printCapabilities.PageImageableArea.ExtentWidth, printCapabilities.PageImageableArea.ExtentHeight);
        }

        /// <summary>
        /// Builds a printable document from a FrameworkElement and all its children.
        /// </summary>
        /// <param name="toPrint">Element to print</param>
        /// <param name="title">Title for page</param>
        /// <param name="pageHeightsDelegate">Delegate method to get page slicing heights</param>
        /// <param name="printDialog">Reference to PrintDialog object</param>
        public static FixedDocument GetFixedDocument(FrameworkElement toPrint, GetPageHeights pageHeightsDelegate, PrintDialog printDialog, string title = null)
        {
            var printCapabilities = printDialog.PrintQueue.GetPrintCapabilities(printDialog.PrintTicket);
            var printSize         = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
            var printableAreaSize = new Size(printCapabilities.PageImageableArea.ExtentWidth, printCapabilities.PageImageableArea.ExtentHeight);

            var fixedDocument = new FixedDocument();

            // Measuring with infinite space lets DesiredSize reflect the element's full content,
            // which the brushes below slice from.
            toPrint.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            toPrint.Arrange(new Rect(new Point(0, 0), toPrint.DesiredSize));

            var pp = new PrintPage();
            // This first PrintPage is used only to read its margins for the height passed to the
            // delegate.
            double contentHeight = printableAreaSize.Height - (pp.PageMargin.Top + pp.PageMargin.Bottom);

            var pageHeights = pageHeightsDelegate.Invoke(contentHeight);

            double yOffset = 0;
            for (int i = 0; i < pageHeights.Count; i++)
            {
                pp = new PrintPage();

                if (!string.IsNullOrEmpty(title))
                {
                    pp.Header.Text = title;
                }

                Thickness pmThk  = pp.PageMargin;
                double    height = pageHeights[i];
                double    width  = printableAreaSize.Width - (pmThk.Left + pmThk.Right);

                // When the element is wider than the space inside the margins, the side margins
                // are dropped to give it the full imageable width; Thickness is a struct, so the
                // changed copy must be assigned back.
                if (toPrint.DesiredSize.Width > width)
                {
                    pmThk.Left  = 0;
                    pmThk.Right = 0;
                    pp.PageMargin = pmThk;
                    width = printableAreaSize.Width;
                }

                // The absolute viewbox picks the slice starting at yOffset, and Stretch.None draws
                // it at 1:1. For heights 500, 500 and 200, the slices start at 0, 500 and 1000.
                var vb = new VisualBrush(toPrint)
                {
                    Stretch          = Stretch.None,
                    AlignmentX       = AlignmentX.Left,
                    AlignmentY       = AlignmentY.Top,
                    ViewboxUnits     = BrushMappingMode.Absolute,
                    TileMode         = TileMode.None,
                    Viewbox          = new Rect(0, yOffset, width, height)
                };
                var canvas = new Canvas
                {
                    Width      = width,
                    Height     = height,
                    Background = vb
                };
                pp.PageContent.Child     = canvas;
                pp.PageContent.Stretch   = Stretch.None;

                // Page numbers appear only when there is more than one page.
                if (pageHeights.Count > 1)
                {
                    pp.Footer.Text = $"Page {i+1}";
                }

                pp.Arrange(new Rect(0, 0, printableAreaSize.Width, printableAreaSize.Height));
                pp.PageContent.Height = contentHeight;

                // Offsets the page by the imageable area origin so that content starts inside the
                // printer's printable region.
                FixedPage.SetLeft(pp, printCapabilities.PageImageableArea.OriginWidth);
                FixedPage.SetTop(pp, printCapabilities.PageImageableArea.OriginHeight);

                var pageContent = new PageContent();
                var fixedPage   = new FixedPage();

                ((System.Windows.Markup.IAddChild)pageContent).AddChild(fixedPage);
                fixedDocument.Pages.Add(pageContent);
                
                fixedPage.Width  = printSize.Width;
                fixedPage.Height = printSize.Height;
                fixedPage.Children.Add(pp);
                yOffset += height;
            }

            return fixedDocument;
        }

    }
}
