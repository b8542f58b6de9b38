/*
 * Items control that uses its own default style and exposes the template's PART_ScrollViewer as a
 * read-only dependency property, which is set again on every template application so bindings see
 * the current scroll viewer.
 */
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    [TemplatePart(Name = partScrollViewerName, Type = typeof(ScrollViewer))]
    public class ItemsControl : System.Windows.Controls.ItemsControl
    {
        private const string partScrollViewerName = "PART_ScrollViewer";

        /// <summary>
        /// The key stays private: outside code can read ScrollViewerProperty, but only this class
        /// and its subclasses can write it.
        /// </summary>
        private static readonly DependencyPropertyKey ScrollViewerPropertyKey =
         DependencyProperty.RegisterReadOnly("ScrollViewer", typeof(ScrollViewer), typeof(ItemsControl), new PropertyMetadata());

        public static readonly DependencyProperty ScrollViewerProperty = ScrollViewerPropertyKey.DependencyProperty;
        static ItemsControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemsControl), new FrameworkPropertyMetadata(typeof(ItemsControl)));

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Direct cast: null when the template has no such part, an exception if the part is
            // not a ScrollViewer.
            ScrollViewer = (ScrollViewer)GetTemplateChild(partScrollViewerName);
        }

        public ScrollViewer ScrollViewer
        {
            get { return (ScrollViewer)GetValue(ScrollViewerProperty); }
            protected set { SetValue(ScrollViewerPropertyKey, value); }
        }
    }
}
