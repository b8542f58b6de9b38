/*
 * Code-behind for the login window, including the password change fields. Password, NewPassword
 * and RepeatedNewPassword are dependency properties kept in step with their PasswordBoxes in both
 * directions, since PasswordBox.Password cannot be bound. Each box's PasswordChanged event sets
 * its property, and each property's change callback writes back into the box. Other handlers add
 * focus and selection behaviour, a caps-lock tooltip and a Ctrl+R shortcut that enables the repair
 * button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Renbevia.Core;

namespace HybridShell;

public partial class LoginView : Window
{
    /// <summary>
    /// Registered without a default value, so each property starts as null.
    /// </summary>
    public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(nameof (Password), typeof (string), typeof (LoginView), new PropertyMetadata(new PropertyChangedCallback(LoginView.PasswordChangedHandler)));
    public static readonly DependencyProperty RepeatedNewPasswordProperty = DependencyProperty.Register(nameof (RepeatedNewPassword), typeof (string), typeof (LoginView), new PropertyMetadata(new PropertyChangedCallback(LoginView.RepeatedNewPasswordChangedHandler)));
    public static readonly DependencyProperty NewPasswordProperty = DependencyProperty.Register(nameof (NewPassword), typeof (string), typeof (LoginView), new PropertyMetadata(new PropertyChangedCallback(LoginView.NewPasswordChangedHandler)));

    public string Password
    {
        get => (string) this.GetValue(PasswordProperty);
        set => this.SetValue(PasswordProperty, value);
    }

    private static void PasswordChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
        // Writes into the box only when the text differs. A value that came from the box itself is
        // therefore not written back, and the two never loop.
        if ((string) e.NewValue == ((LoginView) source).PasswordBox.Password)
            return;
        ((LoginView) source).PasswordBox.Password = (string) e.NewValue;
    }

    public string RepeatedNewPassword
    {
        get => (string) this.GetValue(RepeatedNewPasswordProperty);
        set => this.SetValue(RepeatedNewPasswordProperty, value);
    }

    private static void RepeatedNewPasswordChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
        if ((string) e.NewValue == ((LoginView) source).RepeatNewPasswordBox.Password)
            return;
        ((LoginView) source).RepeatNewPasswordBox.Password = (string) e.NewValue;
    }

    public string NewPassword
    {
        get => (string) this.GetValue(NewPasswordProperty);
        set => this.SetValue(NewPasswordProperty, value);
    }

    private static void NewPasswordChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
        if ((string) e.NewValue == ((LoginView) source).NewPasswordBox.Password)
            return;
        ((LoginView) source).NewPasswordBox.Password = (string) e.NewValue;
    }

    public LoginView()
    {
        this.InitializeComponent();
        this.ContentRendered += new EventHandler(this.LoginView_ContentRendered);
    }

    /// <summary>
    /// Logs once, when the window's content is first rendered.
    /// </summary>
    private void LoginView_ContentRendered(object sender, EventArgs e) => ClientServiceManager.Current.GetService<ILoggingService>().Log("Login-Dialog wird angezeigt");

    /// <summary>
    /// Moves the window by the thumb's drag offset in each direction.
    /// </summary>
    private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
    {
        this.Left += e.HorizontalChange;
        this.Top += e.VerticalChange;
    }

    private void Close_Click(object sender, RoutedEventArgs e) => this.Close();

    /// <summary>
    /// This is the box-to-property half of the sync. The property callback then finds both values
    /// equal and leaves the box alone.
    /// </summary>
    private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e) => this.Password = ((PasswordBox) sender).Password;

    private void NewPasswordBox_PasswordChanged(object sender, RoutedEventArgs e) => this.NewPassword = ((PasswordBox) sender).Password;

    private void RepeatNewPasswordBox_PasswordChanged(object sender, RoutedEventArgs e) => this.RepeatedNewPassword = ((PasswordBox) sender).Password;

    private void UsernameBox_KeyDown(object sender, KeyEventArgs e)
    {
        // Enter acts like Tab and moves focus to the next element.
        if (e.Key != Key.Return)
            return;
        (Keyboard.FocusedElement as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }

    private void UsernameBox_GotFocus(object sender, RoutedEventArgs e)
    {
        // Queued at Render priority so the select-all runs after the focus change has finished.
        // The password box focus handlers below do the same.
        this.Dispatcher.BeginInvoke(new Action(() => ((TextBox) sender).SelectAll()), System.Windows.Threading.DispatcherPriority.Render);
    }

    private void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
    {
        this.Dispatcher.BeginInvoke(new Action(() => ((PasswordBox) sender).SelectAll()), System.Windows.Threading.DispatcherPriority.Render);
    }

    private void RepeatNewPasswordBox_GotFocus(object sender, RoutedEventArgs e)
    {
        this.Dispatcher.BeginInvoke(new Action(() => ((PasswordBox) sender).SelectAll()), System.Windows.Threading.DispatcherPriority.Render);
    }

    private void NewPasswordBox_GotFocus(object sender, RoutedEventArgs e)
    {
        this.Dispatcher.BeginInvoke(new Action(() => ((PasswordBox) sender).SelectAll()), System.Windows.Threading.DispatcherPriority.Render);
    }

    private void NewPasswordBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Return)
            return;
        (Keyboard.FocusedElement as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }

    /// <summary>
    /// Shared by all three password boxes and runs on key down.
    /// </summary>
    private void PasswordBox_WarnCapsLock(object sender, KeyEventArgs e)
    {
        if (!(sender is PasswordBox passwordBox))
            return;
        // While caps lock is on, one tooltip is created and opened below the box; an existing
        // tooltip is left as it is. When caps lock is off, the open tooltip is closed and removed.
        if (Keyboard.IsKeyToggled(Key.Capital))
        {
            if (passwordBox.ToolTip != null)
                return;
            passwordBox.ToolTip = new System.Windows.Controls.ToolTip()
            {
                Content = "Warnung: CapsLock is eingeschaltet",
                PlacementTarget = passwordBox,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                IsOpen = true
            };
        }
        else
        {
            if (!(passwordBox.ToolTip is System.Windows.Controls.ToolTip toolTip))
                return;
            toolTip.IsOpen = false;
            passwordBox.ToolTip = null;
        }
    }

    private void LoginView_OnPreviewKeyUp(object sender, KeyEventArgs e)
    {
        // Releasing R while Ctrl is held enables the repair button. Nothing in this class disables
        // it again.
        if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.None || e.Key != Key.R)
            return;
        this.RepairButton.IsEnabled = true;
    }
}
