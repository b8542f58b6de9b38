/*
 * A content container that keeps a selected flag and raises IsSelectedChanged whenever that flag
 * changes, carrying whether the change came from a Ctrl-held click. A left mouse press decides the
 * new state: a plain click selects and a Ctrl-click toggles. The multiselecting field is true
 * except during the click handler, so changes set from outside the click report Multiselect as
 * true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    internal class ResizableColumnItem : ContentControl
    {
        public event EventHandler<ResizableColumnItemIsSelectedChangedEventArgs> IsSelectedChanged;

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(ResizableColumnItem), new PropertyMetadata(false, IsSelectedPropertyChanged));

        private bool multiselecting = true;

        private static void IsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ResizableColumnItem)d).OnIsSelectedChanged();
        }

        private void OnIsSelectedChanged()
        {
            IsSelectedChanged?.Invoke(this, new ResizableColumnItemIsSelectedChangedEventArgs(multiselecting));
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            var multiselect = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            // Without Ctrl the target is always true; with Ctrl it is the inverse of the current
            // state, so a selected item becomes unselected.
            var isSelected = multiselect ? !IsSelected : true;
            try
            {
                multiselecting = multiselect;
                if (isSelected != IsSelected)
                {
                    SetValue(IsSelectedProperty, isSelected);
                }
                else
                {
                    // If the value would not change, the event is raised anyway, so a plain click
                    // on an already selected item still lets the owner clear the other selections.
                    OnIsSelectedChanged();
                }
            }
            finally
            {
                multiselecting = true;
            }
            if (isSelected)
            {
                Focus();
            }
        }
    }
}
