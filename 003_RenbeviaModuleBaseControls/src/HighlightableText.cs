/*
 * Control that paints a semi-transparent band under a chosen character range of its Text. Text,
 * HighlightStart, HighlightLength and HighlightBrush are dependency properties, and changing any
 * of them re-renders the control. A change to Text also remeasures and rearranges it. OnRender
 * lays out Text with the control's own font, flow direction and DPI to get the band's shape. The
 * band therefore lines up only with text drawn in those same settings from the control's top-left
 * corner.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Renbevia.ModuleBase.Controls
{
    public class HighlightableText : System.Windows.Controls.Control
    {
        private static int highlightLengthDefaultValue = 0;
        private static int highlightStartDefaultValue = 0;
        /// <summary>
        /// Clones the system highlight brush before setting Opacity, because the system brush is
        /// frozen and changing it would throw. The one dimmed copy is then the default for every
        /// instance.
        /// </summary>
        private static Brush highlightBrushDefaultValue = AdjustBrushOpacity(SystemColors.HighlightBrush.Clone());

        public static readonly DependencyProperty TextProperty =
          DependencyProperty.Register("Text", typeof(string), typeof(HighlightableText),
            new FrameworkPropertyMetadata(string.Empty,
              FrameworkPropertyMetadataOptions.AffectsMeasure
              | FrameworkPropertyMetadataOptions.AffectsArrange
              | FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HighlightStartProperty =
          DependencyProperty.Register("HighlightStart", typeof(int), typeof(HighlightableText),
            new FrameworkPropertyMetadata(highlightStartDefaultValue, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HighlightLengthProperty =
          DependencyProperty.Register("HighlightLength", typeof(int), typeof(HighlightableText),
            new FrameworkPropertyMetadata(highlightLengthDefaultValue, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HighlightBrushProperty =
          DependencyProperty.Register("HighlightBrush", typeof(Brush), typeof(HighlightableText),
            new FrameworkPropertyMetadata(highlightBrushDefaultValue, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty TextDecorationsProperty =
            DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(HighlightableText),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        static HighlightableText()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HighlightableText), new FrameworkPropertyMetadata(typeof(HighlightableText)));
        }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        public int HighlightStart { get { return (int)GetValue(HighlightStartProperty); } set { SetValue(HighlightStartProperty, value); } }

        public int HighlightLength { get { return (int)GetValue(HighlightLengthProperty); } set { SetValue(HighlightLengthProperty, value); } }

        public Brush HighlightBrush { get { return (Brush)GetValue(HighlightBrushProperty); } set { SetValue(HighlightBrushProperty, value); } }

        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // the range in HighlightBrush, behind the template's text
            string text = Text ?? string.Empty;
            // Clamps the range to the end of the text. For example, with Text "Hello", start 3 and
            // length 10, the length is Min(10, 5 - 3) = 2, so "lo" is highlighted.
            int length = Math.Min(HighlightLength, text.Length - HighlightStart);
            // Draws nothing for a negative start, a zero or negative length, or a start at or past
            // the end. For example, start 7 on "Hello" gives a length of -2.
            if (HighlightStart < 0 || length <= 0)
                return;
            // The typeface, size and brush come from the control's own font properties, and
            // PixelsPerDip keeps glyph metrics right on high-DPI displays.
            var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // Origin (0,0) assumes the text starts at the control's top-left corner. A null pen
            // fills the band with no outline.
            drawingContext.DrawGeometry(HighlightBrush, null, formattedText.BuildHighlightGeometry(new Point(0, 0), HighlightStart, length));
        }

        /// <summary>
        /// Changes the brush it is given and returns that same instance, so the brush must not be
        /// frozen.
        /// </summary>
        private static Brush AdjustBrushOpacity(Brush brush)
        {
            brush.Opacity = 0.6;
            return brush;
        }
    }
}
