using System;
using System.IO;
using System.Reflection;
using Renbevia.ShellInfrastructure.Resources;
using Renbevia.Win32;

namespace Renbevia.ShellInfrastructure
{
    public static class ApplicationHelper
    {
        private static bool isResolving;

        /// <summary>
        /// Lets this process load the program's libraries from the installation of the running shell
        /// (Winner value WinnerPath), e.g. when it was started from a link outside that folder.
        /// </summary>
        public static void ResolveAssembliesInRenbeviaInstallationPath()
        {
            if (isResolving)
            {
                return;
            }

            isResolving = true;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                string installationPath;
                try
                {
                    installationPath = RegistryAccess.GetWinnerValue(ShellRegistrySettings.WinnerPathLegacySetting);
                }
                catch (RegistryAccessFailedException)
                {
                    return null;
                }

                if (string.IsNullOrWhiteSpace(installationPath))
                {
                    return null;
                }

                var file = Path.Combine(installationPath, new AssemblyName(args.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
        }
    }
}
