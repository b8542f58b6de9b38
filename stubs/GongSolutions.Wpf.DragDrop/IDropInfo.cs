// Stand-in for GongSolutions.Wpf.DragDrop.IDropInfo (gong-wpf-dragdrop) and the class that
// fills it from a WPF drag event.
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropInfo
    {
        /// <summary>
        /// The dragged data (the IDataObject of the drag).
        /// </summary>
        object Data { get; }

        /// <summary>
        /// The element that is the drop target.
        /// </summary>
        UIElement VisualTarget { get; }

        /// <summary>
        /// The mouse position relative to VisualTarget.
        /// </summary>
        Point DropPosition { get; }

        /// <summary>
        /// The effect the target accepts; None (the start value) refuses the drop.
        /// </summary>
        DragDropEffects Effects { get; set; }

        /// <summary>
        /// The adorner type (see DropTargetAdorners) shown over the target while it accepts the drag.
        /// </summary>
        Type DropTargetAdorner { get; set; }
    }

    internal class DropInfo : IDropInfo
    {
        public DropInfo(UIElement visualTarget, DragEventArgs e)
        {
            this.VisualTarget = visualTarget;
            this.Data = e.Data;
            this.DropPosition = e.GetPosition(visualTarget);
            this.Effects = DragDropEffects.None;
        }

        public object Data { get; }

        public UIElement VisualTarget { get; }

        public Point DropPosition { get; }

        public DragDropEffects Effects { get; set; }

        public Type DropTargetAdorner { get; set; }
    }
}
