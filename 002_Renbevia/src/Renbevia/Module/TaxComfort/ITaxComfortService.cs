using Renbevia.Core;

namespace Renbevia.Module.TaxComfort
{
    /// <summary>
    /// The tax program Stotax, reached through its COM host SBWPF_WRAPPER.Stotax.
    /// </summary>
    public interface ITaxComfortService : IClientService
    {
        /// <summary>Whether Stotax is licensed for this installation.</summary>
        bool HasLicence(object callingViewModel);

        /// <summary>Starts Stotax for the login of the shell so that it opens fast later.</summary>
        void InitializeStotax(object callingViewModel);

        string GetStotaxServerVersion(object callingViewModel);

        /// <summary>Ends Stotax; with force also while it still works.</summary>
        void Terminate(bool force);
    }
}
