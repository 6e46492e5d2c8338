/*
 * Places a positioning control over a named element of a rendered SVG drawing, for anchors and
 * legend entries. After the control first loads, it waits for the container's render event. It
 * then looks up the element by name with "Annotation" and "Anchor" suffixes and hides itself if
 * nothing matches. Otherwise it picks left or right alignment and binds its margin through a
 * converter fed with the live sizes of the surrounding containers, the image and itself.
 */
using System.Windows;
using System.Windows.Data;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using JalraLia.NET.Common.View.SVGPositioningControls;
using JalraLia.NET.Common.Utils.Converters;

namespace JalraLia.NET.Common.View
{
    public class SVGAnchorContainer : BaseSVGPositioning
    {
        private bool _firstLoadInited;

        /// <summary>
        /// Sets a static field of the converter class, so the value 110 holds for every user of
        /// that converter once this type is first touched, not just for anchor containers.
        /// </summary>
        static SVGAnchorContainer()
        {
            ImgRenderSizeToAnchorMarginConverter.TOP_MIN_MARGIN = 110;
        }
        /// <summary>
        /// Starts top-centred; the horizontal alignment is replaced once the element is found.
        /// </summary>
        public SVGAnchorContainer()
        {
            VerticalAlignment = VerticalAlignment.Top;
            HorizontalAlignment=HorizontalAlignment.Center;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Loaded can fire again when the control re-enters the visual tree; the flag keeps the
            // render handler from being subscribed more than once.
            if (_firstLoadInited) return;

            _firstLoadInited = true;
            SVGContainer.OnSVGRendered += OnOnSVGRendered;
        }

        private void OnOnSVGRendered(object sender, System.EventArgs eventArgs)
        {
            SetPositioningBinding();
        }

        /// <summary>
        /// Runs on each render of the SVG. With SVGElementName "Pump", the lookups are
        /// "PumpAnnotation", then "PumpAnchor", falling back to "Pump" itself.
        /// </summary>
        protected override void SetPositioningBinding()
        {
            var annotation = SVGDrawingImage.GetItemByName(SVGElementName + "Annotation");
            var section = SVGDrawingImage.GetItemByName(SVGElementName + "Anchor"); // Если такой штуки нет, то это обычная легенда
            if (section == null)
            {
                section = SVGDrawingImage.GetItemByName(SVGElementName); // В легенде ее нет, мы выставляем ключевые точки уровня выше
            }
            if (section == null)
            {
                // Hidden rather than Collapsed, so the control keeps its place in layout while no
                // element matches.
                Visibility = Visibility.Hidden;
                return;
            }
            Visibility = Visibility.Visible;
            
            HorizontalAlignment = HorizontalAlignment.Left;
            if (annotation != null)
            {
                var annotationBounds = annotation.Bounds;
                var sectionBound = section.Bounds;

                // Right alignment only for a section under 2 units high, nearly a flat line, whose
                // right edge lies left of the annotation's right edge; otherwise it stays Left.
                if (sectionBound.Right < annotationBounds.Right && sectionBound.Height < 2)
                    HorizontalAlignment = HorizontalAlignment.Right;
            }

            SetBinding(MarginProperty, ImageHeightWidthMultiBinding(new ImgRenderSizeToAnchorMarginConverter()));
        }

        /// <summary>
        /// The converter reads the eight values by position, so the order of the pairs (root
        /// container, SVG container, attached image, this control, width before height) must not
        /// change.
        /// </summary>
        private MultiBinding ImageHeightWidthMultiBinding(IMultiValueConverter converter)
        {
            var bindingMultiSVGImage = new MultiBinding();
            bindingMultiSVGImage.Converter = converter;

            bindingMultiSVGImage.Bindings.Add(new Binding("ActualWidth") { Source = RootContainer });
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualHeight") { Source = RootContainer });
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualWidth") { Source = SVGContainer});
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualHeight") { Source = SVGContainer});
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualWidth") { Source = AttachedImage });
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualHeight") { Source = AttachedImage });
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualWidth") { Source = this});
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualHeight") { Source = this});

            // The rectangle holds this control's size when the binding is built and does not
            // follow later resizes; the live size arrives through the last two bindings.
            bindingMultiSVGImage.ConverterParameter = new object[]
            {
                new Rect(new Size(ActualWidth,ActualHeight)),
                AttachedImage,
                CentralCellAsteriskCoefficient,
                SVGElementName
            };

            return bindingMultiSVGImage;
        }
    }
}
