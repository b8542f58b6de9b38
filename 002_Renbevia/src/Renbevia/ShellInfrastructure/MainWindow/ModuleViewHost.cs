using System;
using System.Windows;
using Renbevia.Core;
using Renbevia.ModuleCore;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Creates and shows the views of launched modules. The modules of the larger program are not installed with the
    /// shell; every module is shown by the module stand-in view, which is loaded by name like a module library.
    /// </summary>
    internal static class ModuleViewHost
    {
        private const string ModuleViewTypeName = "Renbevia.ModuleStandIn.ModuleStandInView, ModuleStandIn";

        /// <summary>
        /// Creates the module's view for a new module context (the module's name and the legacy context of the caller,
        /// else of the application).
        /// </summary>
        /// <exception cref="RecoverableModuleExecutionException">The module view cannot be loaded.</exception>
        public static object CreateModuleView(object callingViewModel, IModuleLifecycleInfo lifecycleInfo, object parameters)
        {
            var moduleService = ClientServiceManager.Current.GetService<IModuleService>();
            if (callingViewModel == null || !moduleService.TryGetModuleContext(callingViewModel, out var callerContext))
            {
                callerContext = moduleService.GetModuleContext(Application.Current);
            }

            var moduleContext = new ModuleContext(lifecycleInfo.ModuleFullName, callerContext.LegacyContext);
            var viewType = Type.GetType(ModuleViewTypeName, false);
            if (viewType == null)
            {
                throw new RecoverableModuleExecutionException("Das Modul " + lifecycleInfo.ModuleFullName + " ist nicht installiert.");
            }

            try
            {
                return Activator.CreateInstance(viewType, lifecycleInfo, parameters, moduleContext);
            }
            catch (System.Reflection.TargetInvocationException exception)
            {
                throw new RecoverableModuleExecutionException(exception.InnerException?.Message ?? exception.Message, exception);
            }
        }

        /// <summary>
        /// Shows the module's view in a window of its own, owned by the caller's window; a modal module's window is shown
        /// as a dialog and this returns when it has closed.
        /// </summary>
        public static void ShowModuleWindow(object callingViewModel, IModuleLifecycleInfo lifecycleInfo, Action<object> windowCreated, Action windowClosed)
        {
            var window = new Window
            {
                Title = lifecycleInfo.ModuleFullName,
                Content = lifecycleInfo.ModuleView,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            var owner = MvvmHelperService.DetermineViewModelOwnerWindow(callingViewModel, true);
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
            }

            window.Closed += (sender, args) => windowClosed();
            windowCreated(window);
            if (lifecycleInfo.IsModal)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
        }

        public static void CloseModuleWindow(object window)
        {
            ((Window)window).Close();
        }

        /// <summary>
        /// The hub window with the id; it is created, registered and shown when there is none.
        /// </summary>
        public static Window AssureHubWindow(string hubId)
        {
            var hubWindowManager = ClientServiceManager.Current.GetService<IHubWindowManager>();
            var hubWindow = hubWindowManager.GetHubWindow(hubId);
            if (hubWindow == null)
            {
                hubWindow = new Window { Title = hubId, Content = new TabbedModulesHubView { HubId = hubId } };
                hubWindowManager.RegisterHubWindow(hubId, hubWindow);
                hubWindow.Show();
            }

            return hubWindow;
        }

        /// <summary>Runs the action on the thread of the program's windows.</summary>
        public static void InvokeOnUiThread(Action action)
        {
            var dispatcher = Helpers.GetDispatcher();
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}
