/*
 * A decorator that reports zero desired size in each limited direction, so its child never makes
 * the parent grow there. The child is instead measured against the smaller of the incoming
 * constraint and the last size this decorator was arranged with. When an arrange brings a new
 * size, the child is measured again with that size before it is arranged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    public class SizeLimiter : Decorator
    {
        public static readonly DependencyProperty LimitWidthProperty = DependencyProperty.Register(nameof(LimitWidth), typeof(bool), typeof(SizeLimiter), new PropertyMetadata(true));
        public bool LimitWidth
        {
            get => (bool)GetValue(LimitWidthProperty);
            set => SetValue(LimitWidthProperty, value);
        }
        public static readonly DependencyProperty LimitHeightProperty = DependencyProperty.Register(nameof(LimitHeight), typeof(bool), typeof(SizeLimiter), new PropertyMetadata(true));
        public bool LimitHeight
        {
            get => (bool)GetValue(LimitHeightProperty);
            set => SetValue(LimitHeightProperty, value);
        }

        /// <summary>
        /// Starts as infinity, so until the first arrange only the incoming constraint limits the
        /// child.
        /// </summary>
        private Size lastArrangeSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (lastArrangeSize != arrangeSize)
            {
                lastArrangeSize = arrangeSize;
                // The arranged height must be measured first to determine the correct height.
                base.MeasureOverride(arrangeSize);
            }
            return base.ArrangeOverride(arrangeSize);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // For example, after an arrange at 300×200, a constraint of 500×∞ measures the child
            // at 300×200.
            var result = base.MeasureOverride(new Size(Math.Min(lastArrangeSize.Width, constraint.Width), Math.Min(lastArrangeSize.Height, constraint.Height)));
            // Reporting 0 means the parent sizes this element from its own space, not from the
            // child's content.
            return new Size(LimitWidth ? 0 : result.Width, LimitHeight ? 0 : result.Height);
        }
    }
}
