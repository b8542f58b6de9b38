/*
 * A WPF checkbox with its own default style that swallows the plus and minus keys on both the
 * keypad and the main keyboard. All other keys reach the normal checkbox handling.
 */
using System.Windows;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    public class CheckBox : System.Windows.Controls.CheckBox
    {
        static CheckBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBox), new FrameworkPropertyMetadata(typeof(CheckBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                // The base checkbox sets the check on plus and clears it on minus. Marking these
                // keys handled and skipping base stops that.
                case Key.Add:
                case Key.Subtract:
                case Key.OemPlus:
                case Key.OemMinus:
                    e.Handled = true;
                    break;
                default:
                    base.OnKeyDown(e);
                    break;
            }
        }
    }
}
