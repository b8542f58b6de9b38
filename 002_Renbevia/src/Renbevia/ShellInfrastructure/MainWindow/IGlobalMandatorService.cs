using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// The global mandator (client) of the shell, which the modules work with (GlobalMandatorService in the shell).
    /// </summary>
    public interface IGlobalMandatorService : IClientService
    {
        /// <summary>Lets the user choose the global mandator; true when it changed.</summary>
        bool ChangeGlobalMandator(object callingViewModel);

        /// <summary>Lets the user choose the global mandator, proposing the given one; true when it changed.</summary>
        bool ChangeGlobalMandator(object callingViewModel, long? proposedMandatorNumber);

        bool ChangeGlobalMandatorWithoutInteraction(object callingViewModel, long newMandatorNumber);

        bool CloseGlobalMandator(object callingViewModel);
    }
}
