/*
 * Attaches to a Control so that a left mouse press opens the control's context menu. Handlers are
 * added on Loaded and removed on Unloaded. Execute both opens the menu and decides whether the
 * press is marked handled.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// Öffnet ein Kontextmenü, wenn mit der linken Maustaste geklickt wird.
    /// </summary>
    public class ContextMenuLeftClickBehavior : Behavior<Control>
    {
        #region Methods

        protected override void OnAttached()
        {
            // In design mode base.OnAttached is skipped too and nothing is subscribed.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            base.OnAttached();
            AssociatedObject.Loaded += OnWindowLoaded;
            AssociatedObject.Unloaded += OnWindowUnloaded;
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        private void OnWindowUnloaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;
        }

        /// <summary>
        /// Marking the preview event handled stops the press from reaching the control's own
        /// left-button handling whenever a menu was opened.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (Execute())
            {
                e.Handled = true;
            }
        }

        public bool Execute()
        {
            if (AssociatedObject.IsEnabled && AssociatedObject.ContextMenu != null)
            {
                AssociatedObject.ContextMenu.PlacementTarget = AssociatedObject;
                AssociatedObject.ContextMenu.IsOpen = true;

                // Only a menu without a DataContext is given one. The binding uses the control's
                // DataContext object at this moment as its Source, so it does not follow later
                // DataContext changes.
                if (AssociatedObject.ContextMenu?.DataContext == null)
                {
                    AssociatedObject.ContextMenu?.SetBinding(FrameworkElement.DataContextProperty, new System.Windows.Data.Binding
                    {
                        Source = AssociatedObject.DataContext
                    });
                }

                return true;
            }
            return false;
        }
        #endregion Methods
    }
}
