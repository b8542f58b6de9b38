/*
 * Button that, after each click, moves keyboard focus to a chosen element, and exposes an
 * AsyncTask value whose changes trigger a re-render.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    public class Button : System.Windows.Controls.Button
    {
        /// <summary>
        /// AffectsRender makes each change of AsyncTask invalidate the button's rendering.
        /// </summary>
        public static readonly DependencyProperty AsyncTaskProperty =
            DependencyProperty.Register(nameof(AsyncTask), typeof(IAsyncResult), typeof(Button), new FrameworkPropertyMetadata(null) { AffectsRender = true });
        public static readonly DependencyProperty FocusElementOnClickedProperty =
            DependencyProperty.Register(nameof(FocusElementOnClicked), typeof(FrameworkElement), typeof(Button), null);

        static Button()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Button), new FrameworkPropertyMetadata(typeof(Button)));
        }

        public IAsyncResult AsyncTask
        {
            get { return (IAsyncResult)GetValue(AsyncTaskProperty); }
            set { SetValue(AsyncTaskProperty, value); }
        }

        public FrameworkElement FocusElementOnClicked
        {
            get { return (FrameworkElement)GetValue(FocusElementOnClickedProperty); }
            set { SetValue(FocusElementOnClickedProperty, value); }
        }

        protected override void OnClick()
        {
            // Click handlers and any command run first; focus moves only afterwards.
            base.OnClick();

            if (FocusElementOnClicked == null)
                return;

            // Both keyboard focus and logical focus are set on the target; with no target set,
            // focus stays where it is.
            Keyboard.Focus(FocusElementOnClicked);
            FocusElementOnClicked.Focus();
        }
    }
}
