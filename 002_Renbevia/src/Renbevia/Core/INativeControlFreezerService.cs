using System.Windows.Controls;

namespace Renbevia.Core
{
    /// <summary>
    /// Freezes native (hosted Win32) controls into a snapshot while WPF content overlaps them.
    /// </summary>
    public interface INativeControlFreezerService
    {
        void RegisterComponents(ContentPresenter host, ContentPresenter snapshot);
    }
}
