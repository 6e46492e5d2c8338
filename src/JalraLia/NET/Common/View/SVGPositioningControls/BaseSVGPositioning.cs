/*
 * Abstract base for buttons that are placed over a named element of an SVG drawing. Changing any
 * of its inputs (element name, drawing, attached image, SVG container, root container or
 * coefficient) calls AttachToSVGElement. That method collapses the control until every input is
 * set and the attached image is loaded, then shows it and calls the subclass's
 * SetPositioningBinding. Because the image's Loaded event also triggers attaching, the properties
 * may be set in any order. Subclasses hook in through SVGElementNameChanged and
 * OnDrawingImageChanged.
 */
using JalraLia.NET.Common.View.RecolorableImages;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalraLia.NET.Common.View.SVGPositioningControls
{
    public abstract class BaseSVGPositioning : Button
    {
        #region SVGElementName
        public static readonly DependencyProperty SVGElementNameProperty = DependencyProperty.Register
            ("SVGElementName", typeof(string), typeof(BaseSVGPositioning),
                new PropertyMetadata(null, SVGElementNameChangedCallback));

        private static void SVGElementNameChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is BaseSVGPositioning zis))
                return;

            zis.SVGElementNameChanged(d, e);
        }

        /// <summary>
        /// Overrides should call the base so that reattaching and the public event still happen;
        /// the event is raised after attaching, with the original sender and arguments.
        /// </summary>
        protected virtual void SVGElementNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AttachToSVGElement();
            OnSVGElementNameChanged?.Invoke(d, e);
        }

        public string SVGElementName
        {
            get => (string)GetValue(SVGElementNameProperty);
            set => SetValue(SVGElementNameProperty, value);
        }
        public event DependencyPropertyChangedEventHandler OnSVGElementNameChanged;

        #endregion SVGElementName

        #region SVGDrawingImage
        public static readonly DependencyProperty SVGDrawingImageProperty = DependencyProperty.Register
            ("SVGDrawingImage", typeof(DrawingImage), typeof(BaseSVGPositioning),
                new PropertyMetadata(null, SVGDrawingImageChangedCallback));

        public DrawingImage SVGDrawingImage
        {
            get => (DrawingImage)GetValue(SVGDrawingImageProperty);
            set => SetValue(SVGDrawingImageProperty, value);
        }

        private static void SVGDrawingImageChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is BaseSVGPositioning zis))
                return;

            // Attaching runs before OnDrawingImageChanged, so the subclass hook sees the new
            // drawing with its bindings already rebuilt.
            zis.AttachToSVGElement();
            zis.OnDrawingImageChanged();
        }
        #endregion SVGDrawingImage

        #region AttachedImage
        public static readonly DependencyProperty AttachedImageProperty = DependencyProperty.Register
            ("AttachedImage", typeof(Image), typeof(BaseSVGPositioning),
                new PropertyMetadata(null, AttachedImageChangedCallback));

        public Image AttachedImage
        {
            get => (Image)GetValue(AttachedImageProperty);
            set => SetValue(AttachedImageProperty, value);
        }

        private static void AttachedImageChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is BaseSVGPositioning zis))
                return;

            // AttachToSVGElement requires AttachedImage.IsLoaded, so attaching is tried now and
            // again once the image finishes loading; the image replaced no longer calls back.
            if (e.OldValue is Image oldImage)
                oldImage.Loaded -= zis.OnAttachedImageLoaded;
            if (zis.AttachedImage != null)
                zis.AttachedImage.Loaded += zis.OnAttachedImageLoaded;
            zis.AttachToSVGElement();
        }

        /// <summary>
        /// Retries attaching once the image is loaded, since until then AttachToSVGElement keeps
        /// the control collapsed.
        /// </summary>
        private void OnAttachedImageLoaded(object sender, RoutedEventArgs args)
        {
            AttachToSVGElement();
        }
        #endregion AttachedImage

        #region SVGContainer
        public static readonly DependencyProperty SVGContainerProperty = DependencyProperty.Register
            ("SVGContainer", typeof(RecolorableSVG), typeof(BaseSVGPositioning),
                new PropertyMetadata(null, SVGContainerChangedCallback));
        public RecolorableSVG SVGContainer
        {
            get => (RecolorableSVG)GetValue(SVGContainerProperty);
            set => SetValue(SVGContainerProperty, value);
        }

        private static void SVGContainerChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BaseSVGPositioning)?.AttachToSVGElement();
        }
        #endregion SVGContainer

        #region RootContainer
        public static readonly DependencyProperty RootContainerProperty = DependencyProperty.Register
            ("RootContainer", typeof(FrameworkElement), typeof(BaseSVGPositioning),
                new PropertyMetadata(null, RootContainerChangedCallback));

        public FrameworkElement RootContainer
        {
            get => (FrameworkElement)GetValue(RootContainerProperty);
            set => SetValue(RootContainerProperty, value);
        }

        private static void RootContainerChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BaseSVGPositioning)?.AttachToSVGElement();
        }
        #endregion RootContainer

        #region CentralCellAsteriskCoefficient
        /// <summary>
        /// Defaults to 0.0 and is only handed to the subclass's positioning; every change rebuilds
        /// the bindings.
        /// </summary>
        public static readonly DependencyProperty CentralCellAsteriskCoefficientProperty = DependencyProperty.Register
            ("CentralCellAsteriskCoefficient", typeof(double), typeof(BaseSVGPositioning),
                new PropertyMetadata(0.0, CentralCellAsteriskCoefficientChanged));

        private static void CentralCellAsteriskCoefficientChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BaseSVGPositioning).AttachToSVGElement();
        }

        public double CentralCellAsteriskCoefficient
        {
            get => (double)GetValue(CentralCellAsteriskCoefficientProperty);
            set => SetValue(CentralCellAsteriskCoefficientProperty, value);
        }
        #endregion CentralCellAsteriskCoefficient

        #region MethodsCommon
        /// <summary>
        /// An empty name counts as missing. Each successful call rebuilds the positioning bindings,
        /// so it may be called repeatedly.
        /// </summary>
        public virtual void AttachToSVGElement()       
        {
            if(String.IsNullOrEmpty(SVGElementName) 
                || RootContainer == null || SVGContainer == null
                || SVGDrawingImage == null || AttachedImage == null 
                || !AttachedImage.IsLoaded)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            else
                Visibility = Visibility.Visible;

            SetPositioningBinding();
        }

        protected virtual void OnDrawingImageChanged()
        { }

        /// <summary>
        /// Runs only after every check in AttachToSVGElement has passed; an implementation may
        /// still collapse the control.
        /// </summary>
        protected abstract void SetPositioningBinding();
        #endregion //MethodsCommon
    }
}
