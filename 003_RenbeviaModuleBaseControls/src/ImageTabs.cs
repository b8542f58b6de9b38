/*
 * Tab control whose default style is looked up by its own type rather than TabControl's.
 */
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    public class ImageTabs : TabControl
    {
        static ImageTabs()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageTabs), new FrameworkPropertyMetadata(typeof(ImageTabs)));
        }
    }
}
