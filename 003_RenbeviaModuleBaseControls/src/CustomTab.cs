/*
 * Tab item that takes its default look from a theme style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    public class CustomTab : TabItem
    {
        static CustomTab()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTab), new FrameworkPropertyMetadata(typeof(CustomTab)));
        }

        public CustomTab()
        {
        }
    }
}
