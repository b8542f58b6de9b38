/*
 * Lays out a vertical item list where every child keeps its measured height except one flexible
 * child, which is stretched to fill the remaining viewport height. The scroll viewer records the
 * constraint it is measured with in RealConstraint. The panel inside it reads that value instead
 * of its own constraint, which inside a scroll viewer can be unbounded in height. When the
 * viewer's constraint changes, it invalidates the panel so the panel measures again against the
 * new size.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using Renbevia.Core;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    public class VerticalScrollableItemsControl : ItemsControl
    {
        static VerticalScrollableItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(VerticalScrollableItemsControl),
                new FrameworkPropertyMetadata(typeof(VerticalScrollableItemsControl))
            );
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return base.MeasureOverride(constraint);
        }
    }

    internal class VerticalScrollableItemsControlScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Last constraint this viewer was measured with. The descendant panel reads it as the
        /// viewport size, and it stays empty until the first measure.
        /// </summary>
        internal Size RealConstraint = new Size();

        protected override Size MeasureOverride(Size constraint)
        {
            // An unchanged constraint needs no panel refresh.
            if (RealConstraint == constraint)
            {
                return base.MeasureOverride(constraint);
            }

            // Stored before the panel is invalidated, so the panel's next measure sees the new
            // size.
            RealConstraint = constraint;
            if (Content is FrameworkElement content)
            {
                var panel = content.GetVisualDescendent<VerticalScrollableItemsControlPanel>();
                panel?.InvalidateMeasure();
                InvalidateScrollInfo();
                InvalidateMeasure();
            }
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            this.GetVisualAncestor<VerticalScrollableItemsControl>();
            return base.ArrangeOverride(arrangeSize);
        }
    }

    internal class VerticalScrollableItemsControlPanel : Panel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            // The panel has no viewport size without this ancestor, so it refuses to lay out.
            var scrollviewer = Renbevia.Core.Helpers.FindVisualAncestor<VerticalScrollableItemsControlScrollViewer>(this);

            if (scrollviewer == null)
            {
                throw new System.NotSupportedException("Parent must be a VerticalScrollableItemsControlScrollViewer!");
            }

            Size availableConstraint = scrollviewer.RealConstraint;
            UIElementCollection children = InternalChildren;
            // An unbounded viewport leaves no height to fill, so children are measured with the
            // panel's own constraint and no flexible child is picked out.
            if (double.IsInfinity(availableConstraint.Height) || double.IsInfinity(availableConstraint.Width))
            {
                Size resultMeasurement = new Size(0, 0);
                foreach (UIElement child in children)
                {
                    child.Measure(constraint);
                    resultMeasurement = new Size(System.Math.Max(resultMeasurement.Width, child.DesiredSize.Width), resultMeasurement.Height + child.DesiredSize.Height);
                }
                return resultMeasurement;
            }

            double totalHeight = 0.0;
            double maximalWidth = 0.0;
            FrameworkElement elementWithFilling = null;
            foreach (UIElement child in children)
            {
                var fe = child as FrameworkElement;
                // A child with a positive MinHeight is the flexible one and is measured last, once
                // the fixed heights are known; a second such child is rejected.
                if (fe != null && fe.MinHeight > 0)
                {
                    if (elementWithFilling != null)
                    {
                        throw new System.NotSupportedException("Only one element with defined MinSize is allowed!");
                    }
                    elementWithFilling = fe;
                }
                else
                {
                    child.Measure(new Size(availableConstraint.Width, availableConstraint.Height));
                    totalHeight += child.DesiredSize.Height;
                    maximalWidth = Math.Max(child.DesiredSize.Width, maximalWidth);
                }
            }
            // A bounded viewport also requires one flexible child.
            if (elementWithFilling == null)
            {
                throw new System.NotSupportedException("Only one element with defined MinSize is allowed!");
            }

            // In a 500-high viewport with fixed children taking 300, the flexible child is offered
            // 200. If they take 450, it gets its MinHeight, say 100, so the content passes the
            // viewport and scrolls.
            var remainingSpace = availableConstraint.Height - totalHeight;
            elementWithFilling.Measure(new Size(availableConstraint.Width, System.Math.Max(remainingSpace, elementWithFilling.MinHeight)));
            totalHeight += elementWithFilling.DesiredSize.Height;
            maximalWidth = Math.Max(elementWithFilling.DesiredSize.Width, maximalWidth);
            // Never less than the viewport height.
            return new Size(maximalWidth, System.Math.Max(totalHeight, availableConstraint.Height));
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Children are stacked in collection order at their measured heights and full width,
            // and the returned height is their sum.
            var y = 0.0;
            foreach (UIElement child in InternalChildren)
            {
                var height = child.DesiredSize.Height;
                var rectangle = new Rect(0, y, arrangeSize.Width, height);
                child.Arrange(rectangle);
                y += height;
            }
            return new Size(arrangeSize.Width, y);
        }
    }
}
