/*
 * Hosts a QuickSelect in an adorner below a derived input control and positions it there.
 * InitializeQuickSearch must run first. It builds the QuickSelect with the control's current
 * DataContext as view model and adds a collapsed adorner to the adorner layer of the enclosing
 * multi view, when one exists. Each UpdateQuickSelect reattaches the adorner if needed and places
 * it below the control, or above when it would run past the parent. It then refills the list.
 */
namespace Renbevia.ModuleBase.Controls
{
    using System.Globalization;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    using Renbevia.Core;


    public class QuickSelectBaseControl : Control
    {
        protected UIElementAdorner<QuickSelect> quickSelectAdorner;

        protected QuickSelect quickSelect;

        protected void InitializeQuickSearch(FrameworkElement inputElement, QuickSelectProviderBase quickSelectProviderBase)
        {
            this.quickSelect = new QuickSelect(this.DataContext, inputElement, quickSelectProviderBase);
            this.quickSelectAdorner = new UIElementAdorner<QuickSelect>(this, this.quickSelect) { Visibility = Visibility.Collapsed };
            GetAdornerLayer()?.Add(this.quickSelectAdorner);
        }
        
        /// <summary>
        /// The first attempt fails when no enclosing multi view is found. The fallback uses the
        /// nearest AdornerDecorator and throws when there is none, so a missing decorator shows up
        /// at once.
        /// </summary>
        protected void AssureValidAdorner()
        {
            if (this.quickSelectAdorner.Parent == null)
            {
                GetAdornerLayer()?.Add(this.quickSelectAdorner);

                if (this.quickSelectAdorner.Parent == null)
                {
                    // If we still don't have a parent, we make a stupid-mistake in the view implementation, which should be clearly visible
                    var decorator = Helpers.FindVisualAncestor<AdornerDecorator>(this);
                    decorator.AdornerLayer.Add(this.quickSelectAdorner);
                }
            }
        }

        protected Task UpdateQuickSelect(string text)
        {
            this.AssureValidAdorner();
            this.quickSelectAdorner.OffsetTop = this.ActualHeight;
            this.quickSelectAdorner.Width = this.ActualWidth;
            this.quickSelectAdorner.Visibility = Visibility.Visible;
            // UpdateLayout brings the adorner's ActualHeight up to date before the check below
            // reads it.
            this.quickSelectAdorner.UpdateLayout();

            if (this.quickSelectAdorner.Parent is FrameworkElement parent)
            {
                // Only the line height of this sample text in the control's font matters; ten such
                // lines are taken as the list's expected height.
                FormattedText fText = new FormattedText("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);

                var height = fText.Height * 10;
                var pos = this.TranslatePoint(new Point(0, this.ActualHeight), parent);

                // For example, a line height of 16 gives 160. At pos.Y 500 in a parent 600 high,
                // 660 exceeds 600, so the adorner moves up by the smaller of its own height and
                // 160.
                if (pos.Y + height > parent.ActualHeight)
                {
                    this.quickSelectAdorner.OffsetTop = -System.Math.Min(this.quickSelectAdorner.ActualHeight, height);
                }
            }

            return this.quickSelect.Update(text);
        }

        /// <summary>
        /// Returns null when the control has no parent multi view, and callers then add nothing.
        /// </summary>
        private AdornerLayer GetAdornerLayer()
        {
            var rootVisual = Renbevia.Core.MvvmHelperService.GetParentMultiView(this);

            if (rootVisual != null)
            {
                return AdornerLayer.GetAdornerLayer(rootVisual);
            }
            else
            {
                return null;
            }
        }

    }
}
