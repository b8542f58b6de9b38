// Stand-in for GongSolutions.Wpf.DragDrop.DropTargetAdorners and its adorners (gong-wpf-dragdrop):
// the marks drawn over a drop target while it accepts a drag.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DropTargetAdorners
    {
        /// <summary>
        /// Frames and tints the whole drop target.
        /// </summary>
        public static Type Highlight => typeof(DropTargetHighlightAdorner);
    }

    /// <summary>
    /// Base of the drop target marks; a subclass needs a constructor taking the adorned element.
    /// </summary>
    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // The mark must not take the drag events from the target below it.
            this.IsHitTestVisible = false;
            this.AllowDrop = false;
        }
    }

    public class DropTargetHighlightAdorner : DropTargetAdorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var highlight = SystemColors.HighlightColor;
            var fill = new SolidColorBrush(Color.FromArgb(0x30, highlight.R, highlight.G, highlight.B));
            var pen = new Pen(SystemColors.HighlightBrush, 2);
            var size = this.AdornedElement.RenderSize;
            drawingContext.DrawRectangle(fill, pen, new Rect(1, 1, Math.Max(0, size.Width - 2), Math.Max(0, size.Height - 2)));
        }
    }
}
