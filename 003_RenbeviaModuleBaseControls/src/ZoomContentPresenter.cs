/*
 * Shows content at its natural size, measured without limits, and reports that size through
 * ContentSize and ContentSizeChanged during arrange.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    public class ZoomContentPresenter : ContentPresenter
    {
        public delegate void ContentSizeChangedHandler(object sender, Size newSize);
        private Size contentSize;
        public event ContentSizeChangedHandler ContentSizeChanged;

        public Size ContentSize
        {
            get
            {
                return contentSize;
            }
            private set
            {
                // The event fires only on a real change, so repeated arranges at one size stay
                // silent.
                if (value == contentSize) return;
                contentSize = value;
                if (ContentSizeChanged != null)
                    ContentSizeChanged(this, contentSize);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The presenter claims the whole constraint and uses a large finite value for infinite
            // sides, since a measured size cannot be infinite.
            base.MeasureOverride(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            var w = Double.IsInfinity(constraint.Width) ? 1e9 : constraint.Width;
            var h = Double.IsInfinity(constraint.Height) ? 1e9 : constraint.Height;
            return new Size(w,h);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            UIElement child = Content as UIElement;
            if (child == null)
                return arrangeBounds;

            ContentSize = child.DesiredSize;

            // The child is placed at the origin at its natural size, not at the offered bounds.
            Rect rect = new Rect(child.DesiredSize);

            child.Arrange(rect);

            return arrangeBounds;
        }
    }
}
