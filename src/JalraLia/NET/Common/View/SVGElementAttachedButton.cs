/*
 * Lays a control over a named element of an SVG drawing and recolours that element. Hovering
 * paints HighlightBrush on it, and leaving restores the brush captured as its initial colour.
 * IsCurrentBinding keeps the highlight on unless IgnoreIsCurrentBinding is set. SetStates records
 * the initial brush whenever the element name, the drawing or RecolorBrush changes. The recolour
 * methods share the _isRecolored flag, exposed with change notification through IsRecolored, so
 * unforced calls skip repeated work. The control's width, height and margin are bound through
 * converters to the sizes of the surrounding containers and the image.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using JalraLia.NET.Common.Utils.Converters;
using JalraLia.NET.Common.View.SVGPositioningControls;

namespace JalraLia.NET.Common.View
{
    public class SVGElementAttachedButton : BaseSVGPositioning, INotifyPropertyChanged
    {
        /// <summary>
        /// Hides an inherited member of the same name; this is the event that implements
        /// INotifyPropertyChanged here and is raised for IsRecolored.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Colors
        #region RecolorBrush

        public static readonly DependencyProperty RecolorBrushProperty =
            DependencyProperty.Register("RecolorBrush", typeof(Brush), typeof(SVGElementAttachedButton),
                new PropertyMetadata(null, RecolorBrushCallback));

        public Brush RecolorBrush
        {
            get { return (Brush)GetValue(RecolorBrushProperty); }
            set { SetValue(RecolorBrushProperty, value); }
        }

        /// <summary>
        /// A non-null brush becomes the new initial colour and is painted at once through
        /// SetStates; setting it back to null changes nothing on the drawing.
        /// </summary>
        private static void RecolorBrushCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as SVGElementAttachedButton;
            if (element == null || element.RecolorBrush == null)
                return;

            element.SetStates();
        }
        #endregion

        #region HighlightBrush

        public static readonly DependencyProperty HighlightBrushProperty =
            DependencyProperty.Register("HighlightBrush", typeof(Brush), typeof(SVGElementAttachedButton),
                new PropertyMetadata(null, HighlightBrushCallback));

        /// <summary>
        /// SetStates(false) returns at its guard, so a new highlight brush is not painted now; it
        /// is used on the next highlight.
        /// </summary>
        private static void HighlightBrushCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as SVGElementAttachedButton;
            if (element == null || element.HighlightBrush == null)
                return;

            element.SetStates(false);
        }

        public Brush HighlightBrush
        {
            get { return (Brush)GetValue(HighlightBrushProperty); }
            set { SetValue(HighlightBrushProperty, value); }
        }
        #endregion

        #region HighlightRecoloredOpacity

        /// <summary>
        /// Applied only when HighlightBrush is a SolidColorBrush; other brush types are painted
        /// without it.
        /// </summary>
        public static readonly DependencyProperty HighlightRecoloredOpacityProperty =
            DependencyProperty.Register("HighlightRecoloredOpacity", typeof(double), typeof(SVGElementAttachedButton),
                new PropertyMetadata(0.3));

        public double HighlightRecoloredOpacity
        {
            get { return (double)GetValue(HighlightRecoloredOpacityProperty); }
            set { SetValue(HighlightRecoloredOpacityProperty, value); }
        }
        #endregion

        #region IsRecolorFill
        /// <summary>
        /// This flag and IsRecolorStroke are passed to every ChangeColor call to choose whether
        /// fill, stroke or both are recoloured; by default only fill.
        /// </summary>
        public static readonly DependencyProperty IsRecolorFillProperty =
            DependencyProperty.Register("IsRecolorFill", typeof(bool), typeof(SVGElementAttachedButton),
                new PropertyMetadata(true));

        public bool IsRecolorFill
        {
            get { return (bool)GetValue(IsRecolorFillProperty); }
            set { SetValue(IsRecolorFillProperty, value); }
        }

        #endregion

        #region IsRecolorStroke

        public static readonly DependencyProperty IsRecolorStrokeProperty =
            DependencyProperty.Register("IsRecolorStroke", typeof(bool), typeof(SVGElementAttachedButton),
                new PropertyMetadata(false));

        public bool IsRecolorStroke
        {
            get { return (bool)GetValue(IsRecolorStrokeProperty); }
            set { SetValue(IsRecolorStrokeProperty, value); }
        }

        #endregion


        #region IsCurrent

        public static readonly DependencyProperty IsCurrentBindingProperty =
            DependencyProperty.Register("IsCurrentBinding", typeof(bool), typeof(SVGElementAttachedButton),
                new PropertyMetadata(false, IsCurrentBindingChangedCallback));

        public bool IsCurrentBinding
        {
            get { return (bool)GetValue(IsCurrentBindingProperty); }
            set { SetValue(IsCurrentBindingProperty, value); }
        }

        /// <summary>
        /// Skipped while IgnoreIsCurrentBinding is set; otherwise true highlights and false
        /// restores, both unforced.
        /// </summary>
        private static void IsCurrentBindingChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as SVGElementAttachedButton;
            if (element == null || element.IgnoreIsCurrentBinding)
                return;

            element.ReEvaluateState();
        }

        #endregion

        #region IgnoreIsCurrentBinding

        public static readonly DependencyProperty IgnoreIsCurrentBindingProperty =
            DependencyProperty.Register("IgnoreIsCurrentBinding", typeof(bool), typeof(SVGElementAttachedButton),
                new PropertyMetadata(false));

        public bool IgnoreIsCurrentBinding
        {
            get { return (bool)GetValue(IgnoreIsCurrentBindingProperty); }
            set { SetValue(IgnoreIsCurrentBindingProperty, value); }
        }

        #endregion

        #endregion

        /// <summary>
        /// Set on the first Loaded so that later loads only re-apply the current state.
        /// </summary>
        private bool _isFirstInited;
        /// <summary>
        /// True while the highlight brush is painted on the element; the unforced paths read it to
        /// avoid repainting.
        /// </summary>
        private bool _isRecolored;

        /// <summary>
        /// The brush a restore paints back: RecolorBrush when set, otherwise a brush read from the
        /// element's group in the drawing.
        /// </summary>
        private Brush _initialBrush;

        public SVGElementAttachedButton()
        {
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// The first load subscribes to the render event and captures the initial brush; later
        /// loads force the highlight or the initial colour back onto the drawing.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (!_isFirstInited)
            {
                _isFirstInited = true;
                SVGContainer.OnSVGRendered += SVGOnOnSVGRendered;

                SetStates();
            }
            else
            {
                ReEvaluateState(true);
            }
        }

        private void SVGOnOnSVGRendered(object sender, System.EventArgs eventArgs)
        {
        }

        /// <summary>
        /// A new drawing may hold a different element, so the initial brush is read again.
        /// </summary>
        protected override void OnDrawingImageChanged()
        {
            SetStates();
        }

        /// <summary>
        /// Order matters: the old element is restored with the old _initialBrush before SetStates
        /// overwrites it with the brush of the new element.
        /// </summary>
        protected override void SVGElementNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The element left behind gets its initial brush back, and the flag is cleared with it.
            if (_isRecolored && _initialBrush != null && e.OldValue is string oldName)
                SVGDrawingImage?.GetItemByName(oldName)?.ChangeColor(_initialBrush, IsRecolorFill, IsRecolorStroke, true);
            IsRecolored = false;
            SetStates();
            base.SVGElementNameChanged(d, e);
        }

        /// <summary>
        /// With resetInitial false this does nothing. Without a RecolorBrush it only reads the
        /// current brush from the drawing. With one, it stores that brush and forces it onto the
        /// element, which also clears IsRecolored.
        /// </summary>
        private void SetStates(bool resetInitial = true)
        {
            if (SVGElementName == null || SVGDrawingImage == null || !resetInitial) return;

            _initialBrush = RecolorBrush ?? SVGDrawingImage.GetAnyBrushFromGroupByName(SVGElementName);

            if(RecolorBrush != null)
                RestoreInitialColor(true);
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsRecolored
        {
            get { return _isRecolored; }
            set
            {
                if (_isRecolored == value) return;
                _isRecolored = value;
                OnPropertyChanged("IsRecolored");
            }
        }

        /// <summary>
        /// force is passed on unchanged and bypasses the flag checks of whichever method runs.
        /// </summary>
        private void ReEvaluateState(bool force = false)
        {
            if (IsCurrentBinding && !IgnoreIsCurrentBinding)
            {
                HighlightRecolor(force);
            }
            else
            {
                RestoreInitialColor(force);
            }
        }

        private void HighlightRecolor(bool force = false)
        {
            if (this.SVGDrawingImage == null)
                return;
            
            // Unforced calls, such as from hover, stop when there is no highlight brush or the
            // highlight is already painted.
            if (!force)
            {
                if (HighlightBrush == null || _isRecolored)
                    return;
            }

            // A name that is not in the drawing gives null, and nothing is recoloured.
            var recolorItem = this.SVGDrawingImage.GetItemByName(SVGElementName);
            if (recolorItem == null)
                return;

            // A solid brush is applied as its colour with HighlightRecoloredOpacity, 0.3 by
            // default; any other brush is applied as it is.
            if (HighlightBrush is SolidColorBrush)
            {
                var color = ((SolidColorBrush) HighlightBrush).Color;
                recolorItem.ChangeColor(color, HighlightRecoloredOpacity,
                    IsRecolorFill, IsRecolorStroke, true);
            }
            else
            {
                recolorItem.ChangeColor(HighlightBrush, IsRecolorFill, IsRecolorStroke,
                    true);
            }
            
            
            IsRecolored = true;
        }

        /// <summary>
        /// Unforced, it acts only after a highlight. A null initial brush just clears the flag. A
        /// missing drawing or element returns before the flag is cleared, so IsRecolored stays
        /// true.
        /// </summary>
        public void RestoreInitialColor(bool force = false)
        {
            if (_isRecolored || force)
            {

                if (_initialBrush != null)
                {
                    var svgDrawingImage = SVGDrawingImage;
                    if (svgDrawingImage == null) return;
                    var recolorItem = svgDrawingImage.GetItemByName(SVGElementName);
                    if (recolorItem == null) return;

                    recolorItem.ChangeColor(_initialBrush, IsRecolorFill, IsRecolorStroke,
                        true);
                }

                IsRecolored = false;
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
        {
            HighlightRecolor();
        }

        private void OnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            // While this element is current, the highlight stays on after the pointer leaves.
            if (IsCurrentBinding && !IgnoreIsCurrentBinding)
                return;

            RestoreInitialColor();
        }
        
        /// <summary>
        /// Hidden when the drawing has no element of that name. Otherwise width, height and margin
        /// each get their own converter over the same inputs.
        /// </summary>
        protected override void SetPositioningBinding()
        {
            if (SVGDrawingImage.GetItemByName(SVGElementName) == null)
            {
                Visibility = Visibility.Hidden;
                return;
            }
            Visibility = Visibility.Visible;
            SetBinding(WidthProperty, ImageHeightWidthMultiBinding(new ImgRenderSizeToWidthConverter()));
            SetBinding(HeightProperty, ImageHeightWidthMultiBinding(new ImgRenderSizeToHeightConverter()));
            SetBinding(MarginProperty, ImageHeightWidthMultiBinding(new ImgRenderSizeToMarginConverter()));
        }

        /// <summary>
        /// Six size bindings in fixed order (root container, SVG container, attached image, width
        /// before height), which the converters read by position.
        /// </summary>
        private MultiBinding ImageHeightWidthMultiBinding(IMultiValueConverter converter)
        {
            var bindingMultiSVGImage = new MultiBinding();
            bindingMultiSVGImage.Converter = converter;
            
            var svgElem = SVGDrawingImage.GetItemByName(SVGElementName);

            bindingMultiSVGImage.Bindings.Add(new Binding("ActualWidth") { Source = RootContainer });
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualHeight") { Source = RootContainer });
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualWidth") { Source = SVGContainer});
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualHeight") { Source = SVGContainer});
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualWidth") { Source = AttachedImage });
            bindingMultiSVGImage.Bindings.Add(new Binding("ActualHeight") { Source = AttachedImage });

            // The element's bounds are taken once, when the binding is built;
            // SetPositioningBinding has already checked that the element exists.
            bindingMultiSVGImage.ConverterParameter = new object[]
            {
                svgElem?.Bounds,
                AttachedImage,
                CentralCellAsteriskCoefficient
            };

            return bindingMultiSVGImage;
        }
    }
}
