/*
 * Puts a button over a named element of an SVG drawing and, on hover, recolors that element inside
 * the drawing instead of drawing a highlight of its own. The base class decides when the button is
 * visible and then calls SetPositioningBinding, which sizes and places the button by multi-binding
 * the sizes of the root container, the SVG container and the attached image through converters.
 * SetStates captures the element's resting brush into _initialBrush. HighlightRecolor paints
 * HighlightBrush onto the element on mouse enter, and RestoreInitialColor paints _initialBrush
 * back on mouse leave or on a later load. _isRecolored, exposed as IsRecolored, tracks which of
 * the two colors the element shows.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Data;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using JalraLia.NET.Common.Utils.Converters;
using JalraLia.NET.Common.View.SVGPositioningControls;

namespace JalraLia.NET.Common.View
{
    public class SVGElementFakeAttachedButton : BaseSVGPositioning, INotifyPropertyChanged
    {
        #region Properties
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// When non-null, this brush replaces the element's own brush as its resting color, and
        /// setting it paints it onto the element at once through SetStates(true).
        /// </summary>
        public static readonly DependencyProperty RecolorBrushProperty = DependencyProperty.Register
            ("RecolorBrush", typeof(Brush), typeof(SVGElementFakeAttachedButton),
                new PropertyMetadata(null, RecolorBrushCallback));

        public Brush RecolorBrush
        {
            get => (Brush)GetValue(RecolorBrushProperty);
            set => SetValue(RecolorBrushProperty, value);
        }

        private static void RecolorBrushCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new value returns early, so clearing the brush keeps the last captured
            // _initialBrush and leaves the drawing as it is.
            if (!(d is SVGElementFakeAttachedButton zis) || zis.RecolorBrush == null)
                return;

            zis.SetStates(true);
        }

        public static readonly DependencyProperty HighlightBrushProperty = DependencyProperty.Register
            ("HighlightBrush", typeof(Brush), typeof(SVGElementFakeAttachedButton),
                new PropertyMetadata(null, HighlightBrushCallback));

        private static void HighlightBrushCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SVGElementFakeAttachedButton zis) || zis.HighlightBrush == null)
                return;

            // With false, SetStates leaves _initialBrush alone, so a new highlight brush is only
            // applied on the next mouse enter.
            zis.SetStates(false);
        }

        public Brush HighlightBrush
        {
            get => (Brush)GetValue(HighlightBrushProperty);
            set => SetValue(HighlightBrushProperty, value);
        }

        /// <summary>
        /// Opacity used only when HighlightBrush is a SolidColorBrush; other brushes are painted as
        /// they are.
        /// </summary>
        public static readonly DependencyProperty HighlightRecoloredOpacityProperty = DependencyProperty.Register
            ("HighlightRecoloredOpacity", typeof(double), typeof(SVGElementFakeAttachedButton),
                new PropertyMetadata(0.3));

        public double HighlightRecoloredOpacity
        {
            get => (double)GetValue(HighlightRecoloredOpacityProperty);
            set => SetValue(HighlightRecoloredOpacityProperty, value);
        }

        /// <summary>
        /// Together with IsRecolorStroke, selects which parts of the element both highlighting and
        /// restoring repaint; by default only the fill.
        /// </summary>
        public static readonly DependencyProperty IsRecolorFillProperty = DependencyProperty.Register
            ("IsRecolorFill", typeof(bool), typeof(SVGElementFakeAttachedButton),
                new PropertyMetadata(true));

        public bool IsRecolorFill
        {
            get => (bool)GetValue(IsRecolorFillProperty);
            set => SetValue(IsRecolorFillProperty, value);
        }

        public static readonly DependencyProperty IsRecolorStrokeProperty = DependencyProperty.Register
            ("IsRecolorStroke", typeof(bool), typeof(SVGElementFakeAttachedButton),
                new PropertyMetadata(false));

        public bool IsRecolorStroke
        {
            get => (bool)GetValue(IsRecolorStrokeProperty);
            set => SetValue(IsRecolorStrokeProperty, value);
        }
        #endregion //Properties

        #region Fields
        /// <summary>
        /// Tells the first Loaded, which captures the resting brush, apart from later loads, which
        /// restore it.
        /// </summary>
        bool _isFirstInited;
        bool _isRecolored;
        /// <summary>
        /// Color painted back after a highlight; it stays null until SetStates finds both an
        /// element name and a drawing.
        /// </summary>
        Brush _initialBrush;
        #endregion Fields

        public SVGElementFakeAttachedButton()
        {
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #region EventHandlers
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The container is listened to while the button is in the tree, and it may be unset.
            if (SVGContainer != null)
                SVGContainer.OnSVGRendered += SVGOnOnSVGRendered;
            // A later load forces the element back to _initialBrush, so a highlight still showing
            // when the button was unloaded does not persist.
            if (!_isFirstInited)
            {
                _isFirstInited = true;

                SetStates(true);
            }
            else
                RestoreInitialColor(true);
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (SVGContainer != null)
                SVGContainer.OnSVGRendered -= SVGOnOnSVGRendered;
        }

        private void SVGOnOnSVGRendered(object sender, EventArgs eventArgs)
        {
        }

        protected override void OnDrawingImageChanged()
        {
            // A new drawing means the resting brush must be captured again from the new image.
            SetStates();
        }

        protected override void SVGElementNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs before the base call so _initialBrush comes from the new element before the
            // base reattaches and raises OnSVGElementNameChanged.
            SetStates();
            base.SVGElementNameChanged(d, e);
        }

        private void SetStates(bool resetInitial = true)
        {
            // Without a name or a drawing, or with resetInitial false, _initialBrush keeps its
            // previous value.
            if (SVGElementName != null && SVGDrawingImage != null && resetInitial)
            {
                // With RecolorBrush set, that brush becomes the resting color and is painted onto
                // the element right away; otherwise the element's existing brush is read back and
                // nothing is repainted.
                _initialBrush = RecolorBrush == null 
                    ? SVGDrawingImage.GetAnyBrushFromGroupByName(SVGElementName) 
                    : RecolorBrush;

                if(RecolorBrush != null)
                    RestoreInitialColor(true);
            }
        }

        public bool IsRecolored
        {
            get => _isRecolored;
            set
            {
                if (_isRecolored == value)
                    return;

                _isRecolored = value;
                OnPropertyChanged(nameof(IsRecolored));
            }
        }

        /// <summary>
        /// Without force it does nothing when no highlight brush is set or the element is already
        /// recolored, so repeated MouseEnter events do not repaint.
        /// </summary>
        private void HighlightRecolor(bool force = false)
        {
            if (SVGDrawingImage == null)
                return;

            if (!force)
            {
                if (HighlightBrush == null)
                    return;

                if (_isRecolored)
                    return;
            }

            var item = SVGDrawingImage.GetItemByName(SVGElementName);

            // A solid brush is applied as its color plus HighlightRecoloredOpacity, for example a
            // solid red at the default 0.3.
            if(HighlightBrush is SolidColorBrush brush)
            {
                var color = brush.Color;
                item.ChangeColor(color, HighlightRecoloredOpacity, IsRecolorFill, IsRecolorStroke);
            }
            else
                item.ChangeColor(HighlightBrush, IsRecolorFill, IsRecolorStroke);

            // Marks the element as highlighted so the next mouse leave restores it.
            IsRecolored = true;
        }

        /// <summary>
        /// Without force it acts only while the element is recolored. A null _initialBrush, drawing
        /// or element skips the repaint, yet IsRecolored is still cleared.
        /// </summary>
        public void RestoreInitialColor(bool force = false)
        {
            if (_isRecolored || force)
            {
                if(_initialBrush != null)
                {
                    var image = SVGDrawingImage;
                    if (image != null)
                    {
                        var item = image.GetItemByName(SVGElementName);
                        if (item != null)
                            item.ChangeColor(_initialBrush, IsRecolorFill, IsRecolorStroke);
                    }
                }

                IsRecolored = false;
            }
        }

        private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs mouseEventArgs)
        {
            HighlightRecolor();
        }

        private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs mouseEventArgs)
        {
            RestoreInitialColor();
        }

        /// <summary>
        /// Called by the base only once every input is set and the image is loaded; an element name
        /// absent from the drawing still collapses the button.
        /// </summary>
        protected override void SetPositioningBinding()
        {
            if (SVGDrawingImage.GetItemByName(SVGElementName) == null)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            else
                Visibility = Visibility.Visible;

            // Width, height and margin each get their own multi-binding, so all three are
            // recomputed whenever any of the six sizes changes.
            BindingOperations.SetBinding(this, WidthProperty, ImageHeightWidthMultiBinding
             (new ImgRenderSizeToWidthConverter()));
            BindingOperations.SetBinding(this, HeightProperty, ImageHeightWidthMultiBinding
                (new ImgRenderSizeToHeightConverter()));
            BindingOperations.SetBinding(this, MarginProperty, ImageHeightWidthMultiBinding
                 (new ImgRenderSizeToMarginConverter()));
        }

        /// <summary>
        /// Builds a multi-binding whose six values arrive in a fixed order: root width and height,
        /// SVG container width and height, image width and height. The parameter array carries the
        /// element bounds (null when the name is not found), the attached image and
        /// CentralCellAsteriskCoefficient.
        /// </summary>
        private MultiBinding ImageHeightWidthMultiBinding(IMultiValueConverter converter)
        {
            var MB = new MultiBinding();
            MB.Converter = converter;
            var item = SVGDrawingImage.GetItemByName(SVGElementName);

            var b1 = new Binding("ActualWidth") { Source = RootContainer };
            var b2 = new Binding("ActualHeight") { Source = RootContainer };
            var b3 = new Binding("ActualWidth") { Source = SVGContainer };
            var b4 = new Binding("ActualHeight") { Source = SVGContainer };
            var b5 = new Binding("ActualWidth") { Source = AttachedImage };
            var b6 = new Binding("ActualHeight") { Source = AttachedImage };

            MB.Bindings.Add(b1);
            MB.Bindings.Add(b2);
            MB.Bindings.Add(b3);
            MB.Bindings.Add(b4);
            MB.Bindings.Add(b5);
            MB.Bindings.Add(b6);

            MB.ConverterParameter = new object[]
            {
                item?.Bounds,
                AttachedImage,
                CentralCellAsteriskCoefficient,
            };

            return MB;
        }
        #endregion
    }
}
