/*
 * Tab item that adds an image and a text as bindable properties and takes its look from a theme
 * style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TabItem = System.Windows.Controls.TabItem;

namespace Renbevia.ModuleBase.Controls
{
    public class ImageTab : TabItem
    {
        /// <summary>
        /// Name the template must give its StackPanel for stackElement to be found.
        /// </summary>
        protected const string StackElementName = "ImageTabStack";
        protected StackPanel stackElement;

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageTab), new PropertyMetadata(null));

        public static readonly DependencyProperty TextProperty =
         DependencyProperty.Register("Text", typeof(string), typeof(ImageTab), new PropertyMetadata(null));

        static ImageTab()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageTab), new FrameworkPropertyMetadata(typeof(ImageTab)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Stays null until a template is applied, and is null when the template has no
            // StackPanel with this name. Derived classes must check for null before using it.
            stackElement = GetTemplateChild(StackElementName) as StackPanel;
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
