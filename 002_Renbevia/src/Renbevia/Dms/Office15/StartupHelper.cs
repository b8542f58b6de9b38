using System.Windows;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;
using Renbevia.ModuleBase.Controls;

namespace Renbevia.Dms.Office15
{
    /// <summary>
    /// Prepares an office program that hosts the office helper (FileManager) for the program's views and services; the
    /// two steps come before and after the shell's StartupHelper.PrepareEnvironment.
    /// </summary>
    public static class StartupHelper
    {
        /// <summary>
        /// The office program is no WPF application: one is created, without a main window and ended only explicitly,
        /// so that the views find their application and the shell's services register the application's module context.
        /// </summary>
        public static void PrepareApplication1()
        {
            if (Application.Current == null)
            {
                new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            }
        }

        /// <summary>
        /// Registers the services the office helper needs beside the shell's: the file dialogs and the legacy helper.
        /// </summary>
        public static void PrepareApplication2()
        {
            var services = ClientServiceManager.Current;
            if (!services.HasService<IDialogHelperService>()) services.AddService<IDialogHelperService>(new DialogHelperService());
            if (!services.HasService<ILegacyHelperService>()) services.AddService<ILegacyHelperService>(new LegacyHelperService());
        }
    }
}
