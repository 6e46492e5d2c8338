/*
 * Shows an image from a URI, either as a bitmap or, for paths ending in .svg, as a vector drawing
 * rendered through SharpVectors from an application resource stream, and can recolor it. Setting
 * SourceUri picks the mode and writes Source. Changing Source, ColorShift or IsColorShift then
 * calls ShiftColor, which copies Source onto the inner Image element found in the template. When
 * IsColorShift is true, ShiftColor also hands that element and ColorShift to ImageRecolor.
 * Changing Stretch reloads from SourceUri so SVG sizing is worked out again, and two private flags
 * track SVG mode and block ShiftColor re-entry during an SVG recolor.
 */
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.AttachedBehaviours;
using SharpVectors.Converters;
using SharpVectors.Renderers.Wpf;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace JalraLia.NET.Common.View
{

    public partial class RecolorableImage : UserControl
    {

        #region Properties

        /// <summary>
        /// Holds the inner Image element that actually displays the picture. OnApplyTemplate fills
        /// it from the template part named img.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(Image), typeof(RecolorableImage),
            new PropertyMetadata(null));

        public Image Image
        {
            get { return (Image)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(RecolorableImage),
            new PropertyMetadata(null, OnSourceChanged));

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty SourceUriProperty =
            DependencyProperty.Register("SourceUri", typeof(Uri), typeof(RecolorableImage),
            new PropertyMetadata(null, OnSourceUriChanged));

        /// <summary>
        /// Ignores e and reads SourceUri directly, which lets OnStretchChanged reuse it with a
        /// default argument. The .svg test is case-insensitive, so icon.SVG also renders as a
        /// vector. Source is assigned inside RenderSVG, so the ShiftColor call it causes runs
        /// before IsSVGMode is updated here.
        /// </summary>
        private static void OnSourceUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null SourceUri leaves the current Source in place.
            if (!(d is RecolorableImage obj) || obj.SourceUri == null)
                return;

            if (obj.SourceUri.ToString().ToLower().EndsWith(".svg"))
            {
                obj.RenderSVG();
                obj.IsSVGMode = true;
                return;
            }

            obj.Source = new BitmapImage(obj.SourceUri);
            obj.IsSVGMode = false;
        }

        public Uri SourceUri
        {
            get { return (Uri)GetValue(SourceUriProperty); }
            set { SetValue(SourceUriProperty, value); }
        }

        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(RecolorableImage),
            new PropertyMetadata(Stretch.None, OnStretchChanged));

        private static void OnStretchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Reloads from SourceUri because RenderSVG sets the control's Width and Height
            // according to Stretch.
            RecolorableImage.OnSourceUriChanged(d, default(DependencyPropertyChangedEventArgs));
        }

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        public static readonly DependencyProperty ColorShiftProperty =
            DependencyProperty.Register("ColorShift", typeof(System.Windows.Media.Color), typeof(RecolorableImage),
            new PropertyMetadata(new System.Windows.Media.Color(), new PropertyChangedCallback(OnColorShiftChanged)));

        public System.Windows.Media.Color ColorShift
        {
            get { return (System.Windows.Media.Color)GetValue(ColorShiftProperty); }
            set { SetValue(ColorShiftProperty, value); }
        }

        public static readonly DependencyProperty IsColorShiftProperty =
            DependencyProperty.Register("IsColorShift", typeof(bool), typeof(RecolorableImage),
            new PropertyMetadata(false, new PropertyChangedCallback(OnIsColorShift)));

        public bool IsColorShift
        {
            get { return (bool)GetValue(IsColorShiftProperty); }
            set { SetValue(IsColorShiftProperty, value); }
        }

        /// <summary>
        /// IsSVGMode records whether the last load came from an SVG. IsSVGRecolorPending is raised
        /// only around an SVG recolor, so ShiftColor calls made in the meantime return at once.
        /// </summary>
        private bool IsSVGMode = false;
        private bool IsSVGRecolorPending = false;

        #endregion

        public RecolorableImage()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as cast leaves Image null when the template has no Image named img. Calling
            // ShiftColor here applies any Source or colour that was set before the template
            // existed.
            Image = Template.FindName("img", this) as Image;
            ShiftColor();
        }

        private void RenderSVG()
        {
            using (FileSvgReader converter = new FileSvgReader(new WpfDrawingSettings()))
            {
                // The SVG is read as an application resource through a pack URI built from
                // SourceUri and the entry assembly's name, not opened from SourceUri directly.
                StreamResourceInfo stream = Application.GetResourceStream(
                    ResourceHelper.CorrectUriToPack(this.SourceUri, Assembly.GetEntryAssembly().GetName().Name));
                // When no stream comes back, the previous Source stays.
                if (stream == null)
                    return;
                DrawingGroup drawingGroup;
                using (stream.Stream)
                    drawingGroup = converter.Read(stream.Stream);

                if (drawingGroup != null)
                {
                    this.Source = new DrawingImage(drawingGroup);

                    // With Stretch.None, only auto (NaN) dimensions take the drawing's natural
                    // size: a 24 by 24 drawing with Width set to 40 keeps Width 40 and gets Height
                    // 24. Any other Stretch clears both so layout sizes the control.
                    if (this.Stretch == Stretch.None)
                    {
                        if (double.IsNaN(this.Height)) Height = this.Source.Height;
                        if (double.IsNaN(this.Width)) Width = this.Source.Width;
                    }
                    else
                    {
                        Height = double.NaN;
                        Width = double.NaN;
                    }
                }
            }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is RecolorableImage obj))
                return;
            obj.ShiftColor();
        }

        private static void OnColorShiftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is RecolorableImage obj))
                return;
            obj.ShiftColor();
        }

        private static void OnIsColorShift(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is RecolorableImage obj))
                return;
            obj.ShiftColor();
        }

        private void ShiftColor()
        {
            // Returns while an SVG recolor is in progress, so nested calls from property changes
            // it triggers are dropped.
            if (IsSVGRecolorPending) return;

            if (IsColorShift)
            {
                if (IsSVGMode && !IsSVGRecolorPending) IsSVGRecolorPending = true;
                // Image.Source is reset to Source before ChangeImageColor receives the element.
                ResetToDefaultImgeSource();
                ImageRecolor.ChangeImageColor(Image, ColorShift);
                IsSVGRecolorPending = false;
            }
            else
            {
                // With IsColorShift off, Source is put back on the inner element.
                ResetToDefaultImgeSource();
            }
        }

        private void ResetToDefaultImgeSource()
        {
            // Before the template is applied, Image is null and nothing happens.
            if (Image != null)
            {
                Image.Source = Source;
            }
        }

    }
}
