/*
 * Subclasses the WPF Expander only so it picks up a default style keyed by this type.
 */
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    public class Expander : System.Windows.Controls.Expander
    {
        static Expander()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Expander), new FrameworkPropertyMetadata(typeof(Expander)));
        }
    }
}
