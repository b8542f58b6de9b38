using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    // Events of the start and login. They travel through the IEventAggregatorService, between
    // processes as JSON, so they have settable properties.

    /// <summary>A jump list command (or its command line argument) handed to the running shell.</summary>
    public class JumpListCommandInvoked : IEventArgs
    {
        /// <summary>One of the ShellInfrastructureConstants.JumpList…Arg names.</summary>
        public string Command { get; set; }

        public string Argument { get; set; }
    }

    /// <summary>An app link (simbaclient://…, Base64 JSON of ModuleStartupParameters) handed to the running shell.</summary>
    public class AppLinkInvoked : IEventArgs
    {
        public AppLinkInvoked(string appLink)
        {
            this.AppLink = appLink;
        }

        public string AppLink { get; set; }
    }

    /// <summary>The user logs out of the shell; with IsShutDown the program ends.</summary>
    public class UserLogsOut : IEventArgs
    {
        public bool IsShutDown { get; set; }
    }

    /// <summary>One value of the customer feedback: the value of Name in Category.</summary>
    public class CustomerFeedbackData
    {
        public CustomerFeedbackData(string value, string category, string name)
        {
            this.Value = value;
            this.Category = category;
            this.Name = name;
        }

        public string Value { get; set; }

        public string Category { get; set; }

        public string Name { get; set; }
    }
}
