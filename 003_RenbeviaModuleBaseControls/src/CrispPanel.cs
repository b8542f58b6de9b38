/*
 * Lays every child over the others at the top-left corner and sizes itself to the largest child,
 * or to its own explicit Width and Height if those are larger. It rounds both results up to whole
 * units, so its edges fall on whole pixel positions at the default scale.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Renbevia.ModuleBase.Controls
{
    public class CrispPanel : Panel
    {

        protected override Size MeasureOverride(Size availableSize)
        {

            double maxWidth = 0;
            double maxHeight = 0;

            // An unset Height or Width is NaN and counts as zero. A set one acts as a floor that a
            // larger child can still exceed.
            if (double.IsNaN(Height))
            {
                maxHeight = 0;
            }
            else
            {
                maxHeight = Height;
            } 
            if(double.IsNaN(Width))
            {
                maxWidth = 0;
            } 
            else
            {
                maxWidth = Width;
            }

            //Find maximum width and height
            foreach (UIElement element in Children)
            {
                // Children are measured with unlimited space, so each one reports its natural
                // size.
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                if (element.DesiredSize.Height > maxHeight)
                {
                    maxHeight = element.DesiredSize.Height;
                }
                if (element.DesiredSize.Width > maxWidth)
                {
                    maxWidth = element.DesiredSize.Width;
                }
            }
            // Fractions round up: 12.3 becomes 13, while 12.0 stays 12.
            if(!Math.Truncate(maxHeight).Equals(maxHeight))
            {
              maxHeight = Math.Truncate(maxHeight) + 1;
            } 
            if(!Math.Truncate(maxWidth).Equals(maxWidth)){
              maxWidth = Math.Truncate(maxWidth) + 1;
            }
            return new Size(maxWidth, maxHeight);

        }

        protected override Size ArrangeOverride(Size finalSize)
        {

            Point arrangePoint = new Point(0,0); 


            //Arrange elements
            foreach (UIElement element in Children)
            {
                // Every child gets the same rectangle, the whole final size from the origin, so
                // the children overlap.
                element.Arrange(new Rect(arrangePoint, finalSize));
            }

            return finalSize;

        }

    }
}
