using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Renbevia.Core
{
    /// <summary>
    /// Shows an element in the adorner layer over the adorned element, moved by OffsetLeft and
    /// OffsetTop.
    /// </summary>
    public class UIElementAdorner<T> : Adorner
        where T : UIElement
    {
        private readonly T child;
        private double offsetLeft;
        private double offsetTop;

        public UIElementAdorner(UIElement adornedElement, T child)
            : base(adornedElement)
        {
            this.child = child;
            this.AddLogicalChild(child);
            this.AddVisualChild(child);
        }

        public double OffsetLeft
        {
            get => this.offsetLeft;
            set
            {
                this.offsetLeft = value;
                this.UpdatePosition();
            }
        }

        public double OffsetTop
        {
            get => this.offsetTop;
            set
            {
                this.offsetTop = value;
                this.UpdatePosition();
            }
        }

        protected override int VisualChildrenCount => 1;

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(this.offsetLeft, this.offsetTop));
            return result;
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            this.child.Measure(constraint);
            return this.child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this.child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        private void UpdatePosition()
        {
            (this.Parent as AdornerLayer)?.Update(this.AdornedElement);
        }
    }
}
