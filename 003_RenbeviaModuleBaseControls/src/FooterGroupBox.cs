/*
 * An ItemsControl whose items come from its own Commands collection. It has dependency properties
 * for left and right offset margins, a per-item margin, and three column-name strings that
 * templates can bind to. The constructor points ItemsSource at Commands, so entries are added to
 * Commands rather than to Items. Its look comes from a default style keyed to this type.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    public class FooterGroupBox : ItemsControl
    {
        /// <summary>
        /// Both offset margins default to a zero Thickness. ItemMargin registers no metadata, so it
        /// falls back to the Thickness default, which is also zero on every side.
        /// </summary>
        public static readonly DependencyProperty RightOffsetMarginProperty =
            DependencyProperty.Register(
                "RightOffsetMargin",
                typeof(Thickness),
                typeof(FooterGroupBox),
                new PropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty LeftOffsetMarginProperty =
            DependencyProperty.Register(
                "LeftOffsetMargin",
                typeof(Thickness),
                typeof(FooterGroupBox),
                new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// The three column-name properties have no default value and read as null until set.
        /// </summary>
        public static readonly DependencyProperty SharedFirstColnameProperty =
            DependencyProperty.Register(
            "SharedFirstColname",
            typeof(string),
            typeof(FooterGroupBox));

        public static readonly DependencyProperty SharedSecondColnameProperty =
            DependencyProperty.Register(
            "SharedSecondColname",
            typeof(string),
            typeof(FooterGroupBox));

        public static readonly DependencyProperty SharedThirdColnameProperty =
            DependencyProperty.Register(
            "SharedThirdColname",
            typeof(string),
            typeof(FooterGroupBox));


        public static readonly DependencyProperty ItemMarginProperty =
            DependencyProperty.Register(
                "ItemMargin",
                typeof(Thickness),
                typeof(FooterGroupBox));

        /// <summary>
        /// Points DefaultStyleKey at this type, so WPF looks up a FooterGroupBox style in the theme
        /// resources instead of reusing the ItemsControl style.
        /// </summary>
        static FooterGroupBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FooterGroupBox),
                new FrameworkPropertyMetadata(typeof(FooterGroupBox)));
        }

        public FooterGroupBox()
        {
            this.Commands = new ObservableCollection<object>();
            // Once ItemsSource is set, the Items collection is read-only and adding to it directly
            // throws, so content must go through Commands.
            this.ItemsSource = this.Commands;
        }

        public ObservableCollection<object> Commands { get; set; }

        public Thickness RightOffsetMargin
        {
            get => (Thickness)this.GetValue(RightOffsetMarginProperty);
            set => this.SetValue(RightOffsetMarginProperty, value);
        }

        public Thickness LeftOffsetMargin
        {
            get => (Thickness)this.GetValue(LeftOffsetMarginProperty);
            set => this.SetValue(LeftOffsetMarginProperty, value);
        }

        public string SharedFirstColname
        {
            get => (string)this.GetValue(SharedFirstColnameProperty);
            set => this.SetValue(SharedFirstColnameProperty, value);
        }

        public string SharedSecondColname
        {
            get => (string)this.GetValue(SharedSecondColnameProperty);
            set => this.SetValue(SharedSecondColnameProperty, value); 
        }

        public string SharedThirdColname
        {
            get => (string)this.GetValue(SharedThirdColnameProperty);
            set => this.SetValue(SharedThirdColnameProperty, value); }

        public Thickness ItemMargin
        {
            get => (Thickness)this.GetValue(ItemMarginProperty);
            set => this.SetValue(ItemMarginProperty, value);
        }
    }
}
