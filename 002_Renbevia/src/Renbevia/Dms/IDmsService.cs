namespace Renbevia.Dms.Core
{
    /// <summary>
    /// The document server (DMS) as a whole: its WebDAV access and the DMS context of a view model.
    /// </summary>
    public interface IDmsService
    {
        /// <summary>
        /// Whether the document server's files are reached over WebDAV.
        /// </summary>
        /// <param name="refresh">Read the setting again instead of the value read before.</param>
        bool DetermineWebDavIsActive(object callingViewModel, bool refresh);

        /// <summary>
        /// Gives the view model a DMS context of the program area: a module context named after it.
        /// </summary>
        /// <param name="ownLegacyContext">
        /// The context gets a copy of the view model's legacy context, so that a change of its mandator stays with it;
        /// otherwise it shares the legacy context the view model has.
        /// </param>
        void RegisterPrivateContextToViewModel(object viewModel, ProgramType programType, bool ownLegacyContext = false);
    }
}
