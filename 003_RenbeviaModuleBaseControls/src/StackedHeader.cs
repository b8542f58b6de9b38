/*
 * One cell of a stacked header row that sits above grid columns. It holds header content, the
 * number of columns it covers (Span, default 1), an alignment, and an internal Width that
 * StackedHeaderRow computes. A change to Span is validated and then raises the internal
 * SpanChanged event so the owning row recalculates widths.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    public class StackedHeader : DependencyObject
    {
        /// <summary>
        /// A span of 0 or less throws InvalidOperationException; SpanChanged is raised only after
        /// the check passes. The default of 1 is never checked because no change occurs.
        /// </summary>
        private static void SpanPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is int span)
            {
                if (span <= 0)
                {
                    throw new InvalidOperationException("Span muss größer 0 sein");
                }
            }

            StackedHeader stackedHeader = (StackedHeader)d;

            stackedHeader.SpanChanged?.Invoke(stackedHeader, new EventArgs());
        }

        #region .Events
        internal event EventHandler SpanChanged;
        #endregion .Events

        #region .DependencyProperties
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(StackedHeader), new PropertyMetadata());

        /// <summary>
        /// Written by StackedHeaderRow from the widths of the columns it covers. It stays 0 until
        /// the grid has loaded.
        /// </summary>
        internal static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(nameof(Width), typeof(double), typeof(StackedHeader), new PropertyMetadata(0.0));

        public static readonly DependencyProperty SpanProperty =
            DependencyProperty.Register(nameof(Span), typeof(int), typeof(StackedHeader), new PropertyMetadata(1, SpanPropertyChanged));

        public static readonly DependencyProperty HorizontalAlignmentProperty =
            DependencyProperty.Register(nameof(HorizontalAlignment), typeof(HorizontalAlignment), typeof(StackedHeader), new PropertyMetadata(HorizontalAlignment.Left));
        #endregion .DependencyProperties

        #region .Properties
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        internal double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public int Span
        {
            get { return (int)GetValue(SpanProperty); }
            set { SetValue(SpanProperty, value); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); }
            set { SetValue(HorizontalAlignmentProperty, value); }
        }
        #endregion .Properties
    }
}
