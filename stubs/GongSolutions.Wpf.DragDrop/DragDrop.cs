// Stand-in for GongSolutions.Wpf.DragDrop.DragDrop (gong-wpf-dragdrop): the attached properties
// that make an element a drop target and hand its WPF drag events to an IDropTarget.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop),
                new UIPropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        // The adorner currently shown over a target, whether a drag is inside it and whether a
        // DragLeave waits to be handed on.
        private static readonly DependencyProperty ShownAdornerProperty =
            DependencyProperty.RegisterAttached("ShownAdorner", typeof(DropTargetAdorner), typeof(DragDrop));

        private static readonly DependencyProperty IsDragInsideProperty =
            DependencyProperty.RegisterAttached("IsDragInside", typeof(bool), typeof(DragDrop));

        private static readonly DependencyProperty IsLeavePendingProperty =
            DependencyProperty.RegisterAttached("IsLeavePending", typeof(bool), typeof(DragDrop));

        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement target))
            {
                return;
            }

            // The tunnelling events reach the target before its inner parts (a TextBox takes
            // text drops itself), so the handler decides for the whole element.
            target.PreviewDragEnter -= OnDragEnter;
            target.PreviewDragOver -= OnDragOver;
            target.PreviewDragLeave -= OnDragLeave;
            target.PreviewDrop -= OnDrop;

            if ((bool)e.NewValue)
            {
                target.AllowDrop = true;
                target.PreviewDragEnter += OnDragEnter;
                target.PreviewDragOver += OnDragOver;
                target.PreviewDragLeave += OnDragLeave;
                target.PreviewDrop += OnDrop;
            }
            else
            {
                target.AllowDrop = false;
                HideAdorner(target);
            }
        }

        private static void OnDragEnter(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            var handler = GetDropHandler(target);
            if (handler == null)
            {
                return;
            }

            // Moving from one inner part to another raises DragLeave and DragEnter again; the
            // handler hears of the first entry and of the final leave only.
            if ((bool)target.GetValue(IsLeavePendingProperty))
            {
                target.SetValue(IsLeavePendingProperty, false);
                target.SetValue(IsDragInsideProperty, true);
            }
            else if (!(bool)target.GetValue(IsDragInsideProperty))
            {
                target.SetValue(IsDragInsideProperty, true);
                handler.DragEnter(new DropInfo(target, e));
            }

            HandleDragOver(target, handler, e);
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            var handler = GetDropHandler(target);
            if (handler == null)
            {
                return;
            }

            HandleDragOver(target, handler, e);
        }

        private static void HandleDragOver(UIElement target, IDropTarget handler, DragEventArgs e)
        {
            var dropInfo = new DropInfo(target, e);
            handler.DragOver(dropInfo);

            e.Effects = dropInfo.Effects;
            e.Handled = true;

            if (dropInfo.Effects != DragDropEffects.None && dropInfo.DropTargetAdorner != null)
            {
                ShowAdorner(target, dropInfo.DropTargetAdorner);
            }
            else
            {
                HideAdorner(target);
            }
        }

        private static void OnDragLeave(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            var handler = GetDropHandler(target);
            if (handler == null)
            {
                return;
            }

            e.Handled = true;
            if (!(bool)target.GetValue(IsDragInsideProperty))
            {
                return;
            }

            // A DragLeave of an inner part is followed at once by the DragEnter of the next one;
            // only a leave that no DragEnter cancels is handed on.
            target.SetValue(IsDragInsideProperty, false);
            target.SetValue(IsLeavePendingProperty, true);
            var dropInfo = new DropInfo(target, e);
            target.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                if ((bool)target.GetValue(IsLeavePendingProperty))
                {
                    target.SetValue(IsLeavePendingProperty, false);
                    HideAdorner(target);
                    handler.DragLeave(dropInfo);
                }
            }));
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            var handler = GetDropHandler(target);
            if (handler == null)
            {
                return;
            }

            target.SetValue(IsDragInsideProperty, false);
            target.SetValue(IsLeavePendingProperty, false);
            HideAdorner(target);

            var dropInfo = new DropInfo(target, e);
            handler.DragOver(dropInfo);
            if (dropInfo.Effects != DragDropEffects.None)
            {
                handler.Drop(dropInfo);
            }

            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void ShowAdorner(UIElement target, Type adornerType)
        {
            var shown = (DropTargetAdorner)target.GetValue(ShownAdornerProperty);
            if (shown != null && shown.GetType() == adornerType)
            {
                shown.InvalidateVisual();
                return;
            }

            HideAdorner(target);

            var layer = AdornerLayer.GetAdornerLayer(target);
            if (layer == null)
            {
                return;
            }

            var adorner = (DropTargetAdorner)Activator.CreateInstance(adornerType, target);
            layer.Add(adorner);
            target.SetValue(ShownAdornerProperty, adorner);
        }

        private static void HideAdorner(UIElement target)
        {
            var shown = (DropTargetAdorner)target.GetValue(ShownAdornerProperty);
            if (shown == null)
            {
                return;
            }

            AdornerLayer.GetAdornerLayer(target)?.Remove(shown);
            target.ClearValue(ShownAdornerProperty);
        }
    }
}
