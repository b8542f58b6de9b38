using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Shell;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>The jump list of the program's taskbar button.</summary>
    public interface IJumpListService : IClientService
    {
        /// <summary>Lists the recently chosen global mandators; choosing one changes the global mandator.</summary>
        void UpdateRecentMandatorList(object callingViewModel);
    }

    /// <summary>
    /// Fills the jump list with the recently chosen mandators (the recent items of the mandator quick select, which the
    /// global mandator service adds to). Each entry starts the program with the jump list argument that changes the
    /// global mandator; a running shell receives it.
    /// </summary>
    public class JumpListService : IJumpListService
    {
        private const string RecentMandatorsKey = "Mandator";
        private const string RecentItemsContext = "RecentChooserItems";

        public void UpdateRecentMandatorList(object callingViewModel)
        {
            var recentMandators = ClientServiceManager.Current.GetService<IUserSettingsService>()
                .GetUserSettings<List<KeyValuePair<string, string>>>(callingViewModel, RecentMandatorsKey, RecentItemsContext) ?? new List<KeyValuePair<string, string>>();
            string argumentPrefix = string.Format(Renbevia.ModuleBase.Resources.Constants.DeveloperCommandLineArgPattern, ShellInfrastructureConstants.JumpListChangeGlobalMandatorArg);
            string program = Assembly.GetEntryAssembly()?.Location;

            var jumpList = new JumpList { ShowRecentCategory = false, ShowFrequentCategory = false };
            foreach (var mandator in recentMandators.Take(10))
            {
                jumpList.JumpItems.Add(new JumpTask
                {
                    Title = mandator.Key + " " + mandator.Value,
                    Arguments = argumentPrefix + mandator.Key,
                    ApplicationPath = program,
                    CustomCategory = "Zuletzt verwendete Mandanten",
                });
            }

            JumpList.SetJumpList(Application.Current, jumpList);
            jumpList.Apply();
        }
    }
}
