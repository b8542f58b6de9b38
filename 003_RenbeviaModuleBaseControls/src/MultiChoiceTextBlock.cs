/*
 * Text block that shows the DisplayValue of the LongReferenceItem in List whose Reference equals
 * Value, and empty text when List is null or nothing matches. Both property callbacks run the same
 * lookup, so the text is right whichever of List and Value is set last.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    public class MultiChoiceTextBlock : TextBlock
    {
        public MultiChoiceTextBlock() { }

        public IList List
        {
            get { return (IList)GetValue(ListProperty); }
            set { SetValue(ListProperty, value); }
        }

        // Using a DependencyProperty as the backing store for List.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ListProperty =
            DependencyProperty.Register("List", typeof(IList), typeof(MultiChoiceTextBlock), new PropertyMetadata(new PropertyChangedCallback(ListChangedHandler)));

        /// <summary>
        /// Runs only when a new List instance is assigned; adding to or removing from the same list
        /// does not re-run the lookup. Every element must be a LongReferenceItem, or Cast throws
        /// during the search.
        /// </summary>
        private static void ListChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myInstance = d as MultiChoiceTextBlock;

            if (myInstance.List != null)
            {
                // With duplicate references the first match wins.
                var item = myInstance.List.Cast<LongReferenceItem>().Where(longRef => longRef.Reference == myInstance.Value).FirstOrDefault();

                if (item == null)
                {
                    myInstance.Text = string.Empty;
                }
                else
                {
                    myInstance.Text = item.DisplayValue;
                }
            }
            else
            {
                myInstance.Text = string.Empty;
            }
        }

        /// <summary>
        /// Defaults to 0, so a List assigned before Value is searched for reference 0.
        /// </summary>
        public long Value
        {
            get { return (long)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Value. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(long), typeof(MultiChoiceTextBlock), new PropertyMetadata(new PropertyChangedCallback(ValueChangedHandler)));

        private static void ValueChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var myInstance = d as MultiChoiceTextBlock;

            if (myInstance.List != null)
            {
                // Uses the new value from the event, which equals Value at this point.
                var item = myInstance.List.Cast<LongReferenceItem>().Where(longRef => longRef.Reference == (long)e.NewValue).FirstOrDefault();

                if (item == null)
                {
                    myInstance.Text = string.Empty;
                }
                else
                {
                    myInstance.Text = item.DisplayValue;
                }
            }
            else
            {
                myInstance.Text = string.Empty;
            }
        }
    }
}
