/*
 * Main hub window of the shell. It registers itself as the main hub when built and hooks its
 * native window procedure once the handle exists. On load it adds one key binding per startable
 * module. Hotkeys, Ctrl+F7 and the help command read either the shell view model or the view
 * around the element that raised them. They then hand the work to view-model commands or the help
 * service.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Renbevia.Core;
using Renbevia.ModuleBase;
using Renbevia.ModuleCore;
using Renbevia.ShellInfrastructure;
using Renbevia.ShellInfrastructure.Resources;

namespace HybridShell;

public partial class HybridShellMainView : Window
{
    /// <summary>
    /// Created on the first read of RunHotkeyedModuleCommand and reused after that, so all module
    /// key bindings share one command.
    /// </summary>
    private RelayCommand runHotkeyedModuleCommandValue;

    public HybridShellMainView()
    {
        this.InitializeComponent();
        // The window shows its data context as view model, so the view model finds its window (placement
        // of the window). Registered without the tag, which would make the window the top-most tagged
        // view of the module views it hosts.
        this.DataContextChanged += (sender, e) => MvvmHelperService.RegisterViewModelForOtherWindow(this, this);
        ClientServiceManager.Current.GetService<IHubWindowManager>().RegisterHubWindow(ShellInfrastructureConstants.MainHubId, this);
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // The HwndSource exists only from OnSourceInitialized on, so the hook cannot be added in
        // the constructor.
        this.HookCurrentWindowProcedure(new System.Windows.Interop.HwndSourceHook(this.WndProc));
    }

    private void HookCurrentWindowProcedure(System.Windows.Interop.HwndSourceHook hookMethod) =>
        (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource).AddHook(hookMethod);

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        switch (msg)
        {
            // Message 17 runs the app cleanup and replies with 1. It is marked handled, so default
            // processing is skipped.
            case 17:
                handled = true;
                ((App) Application.Current).CleanUp();
                return new IntPtr(1);
            // Message 22 is marked handled with no further action.
            case 22:
                handled = true;
                break;
            case 274:
                // The mask clears the low four bits of wParam before comparing, so every value
                // that differs from 61584 only in those bits matches too.
                if ((wParam.ToInt32() & 65520) == 61584)
                {
                    handled = true;
                    // Relogging is queued on the dispatcher rather than run inside the window
                    // procedure. It is skipped if any tab is not ready, or if the view model's
                    // RelogCommand is missing or cannot execute.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!this.AreAllTabsReadyForRelog())
                            return;
                        if (!(Helpers.GetValueFromPath(this.DataContext, "RelogCommand") is ICommand commandFromPath) || !commandFromPath.CanExecute(null))
                            return;
                        commandFromPath.Execute(null);
                    }));
                    break;
                }
                break;
        }
        return IntPtr.Zero;
    }

    /// <summary>
    /// Returns true only when every running tabbed module has a created view and is not busy.
    /// Non-tabbed instances are ignored, and an empty list yields true.
    /// </summary>
    private bool AreAllTabsReadyForRelog()
    {
        foreach (IModuleLifecycleInfo runningInstance in ((IModuleLifecycleRunningService) ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>()).GetRunningInstances())
        {
            if (runningInstance.IsTabbed && (runningInstance.ModuleView == null || runningInstance.IsBusy))
                return false;
        }
        return true;
    }

    public ICommand RunHotkeyedModuleCommand => this.runHotkeyedModuleCommandValue ?? (this.runHotkeyedModuleCommandValue = new RelayCommand(param => this.RunHotkeyedModule(param), param => this.CanRunHotkeyedModule(param)));

    public bool CanRunHotkeyedModule(object parameter) => this.DataContext != null && this.DataContext is HybridShellMainViewModel && (this.DataContext as HybridShellMainViewModel).RunModuleCommand.CanExecute(parameter);

    public void RunHotkeyedModule(object parameter)
    {
        if (!(this.DataContext is HybridShellMainViewModel))
            return;
        // Counts the hotkey start under the module's startup id. It then runs the module
        // asynchronously at Loaded priority rather than inside the key handler.
        ClientServiceManager.Current.GetService<ICustomerFeedbackService>().IncreaseCounterAsync(this.DataContext, "ModuleStartsViaHotKey", parameter.ToString(), "");
        this.Dispatcher.InvokeAsync(() => (this.DataContext as HybridShellMainViewModel).RunModuleCommand.Execute(parameter), System.Windows.Threading.DispatcherPriority.Loaded);
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        foreach (IModuleLifecycleInfo moduleLifecycleInfo in ClientServiceManager.Current.GetService<IModuleLifecycleInfoFactoryService>())
        {
            // A module gets a hotkey only if it has a gesture and at least one of these holds: it
            // is visible to customers, the client is internal, or its beta flag is on. The binding
            // passes the module's UniqueStartupId as the command parameter.
            if (moduleLifecycleInfo.StartupKeyGesture != null && (moduleLifecycleInfo.IsVisibleForCustomers || Helpers.IsInternal() || ClientServiceManager.Current.GetService<IBetaModuleActivationService>().IsBetaModuleEnabled((long) moduleLifecycleInfo.UniqueStartupId)))
            {
                KeyBinding keyBinding = new KeyBinding(this.RunHotkeyedModuleCommand, moduleLifecycleInfo.StartupKeyGesture);
                keyBinding.CommandParameter = moduleLifecycleInfo.UniqueStartupId;
                this.InputBindings.Add(keyBinding);
            }
        }
        // Setting the menu's DataContext to null and back to the same object makes every binding
        // beneath it re-evaluate.
        object dataContext = this.MainMenu.DataContext;
        this.MainMenu.DataContext = null;
        this.MainMenu.DataContext = dataContext;
    }

    /// <summary>
    /// The expanded tool box shares the context of the menu's own tool box.
    /// </summary>
    private void ExpandedToolBox_Loaded(object sender, RoutedEventArgs e) => this.ExpandedToolBox.DataContext = this.MainMenu.ToolBox.DataContext;

    private void OpenContextSensitiveHelpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        e.Handled = true;
        // Help search by module name is tried first. When the source has no tagged
        // StandardViewControl parent, help opens with id 0.
        if (this.ShowHelpWithOpenSearch(e.OriginalSource))
            return;
        ContextSensitiveHelp.ShowHelp(0U);
    }

    private bool ShowHelpWithOpenSearch(object source)
    {
        if (!(source is FrameworkElement fe))
            return false;
        if (!(MvvmHelperService.GetTaggedParentView(fe) is StandardViewControl taggedParentView))
            return false;
        ContextSensitiveHelp.ShowHelpWithSearch(ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(taggedParentView.DataContext).ModuleName);
        return true;
    }

    private void HybridShellMainViewControl_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Ctrl+F7 sets the global client from the element that had focus when the key was pressed.
        if (e.Key != Key.F7 || (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
            return;
        e.Handled = true;
        if (!(this.DataContext is HybridShellMainViewModel dataContext))
            return;
        FrameworkElement originalSource = e.OriginalSource as FrameworkElement;
        // Text, Value and Content are tried in turn, and the first non-null result wins; after
        // them comes the module's legacy context. For example, a TextBox holding "123" yields 123.
        // If every source fails, null is passed on.
        long? mandatorNumber = this.ExtractMandatorNumberFromProperty(originalSource, "Text") ?? this.ExtractMandatorNumberFromProperty(originalSource, "Value") ?? this.ExtractMandatorNumberFromProperty(originalSource, "Content") ?? this.ExtractMandatorNumberFromModuleContext(originalSource);
        dataContext.ChangeGlobalMandator(mandatorNumber);
    }

    private long? ExtractMandatorNumberFromModuleContext(FrameworkElement fe)
    {
        if (fe == null)
            return null;
        if (!(MvvmHelperService.GetTaggedParentView(fe) is StandardViewControl taggedParentView))
            return null;
        return ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(taggedParentView.DataContext).LegacyContext?.MandatorNumber;
    }

    private long? ExtractMandatorNumberFromProperty(
        FrameworkElement fe,
        string propertyName)
    {
        if (fe == null)
            return null;
        // The public property is read by name through reflection, so any control type works. Only
        // long values, or strings that parse as long, are accepted; anything else gives null.
        PropertyInfo property = fe.GetType().GetProperty(propertyName);
        if (property == null)
            return null;
        object propertyValue = property.GetValue(fe, null);
        if (propertyValue == null)
            return null;
        if (propertyValue is long mandatorNumber)
            return this.AssureValidMandatorNumber(mandatorNumber);
        return propertyValue is string text && long.TryParse(text, out mandatorNumber) ? this.AssureValidMandatorNumber(mandatorNumber) : null;
    }

    private long? AssureValidMandatorNumber(long mandatorNumber)
    {
        // Keeps 1 through 99998. Zero, negatives and 99999 or more become null.
        return mandatorNumber <= 0L || mandatorNumber >= 99999L ? null : mandatorNumber;
    }
}
