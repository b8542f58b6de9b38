/*
 * Subclasses the WPF calendar only so that it looks up its own default style.
 */
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    public class Calendar : System.Windows.Controls.Calendar
    {
        static Calendar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Calendar), new FrameworkPropertyMetadata(typeof(Calendar)));
        }
    }
}
