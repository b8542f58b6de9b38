using System.Windows.Controls;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Base of the module views: a tagged view (<see cref="MvvmHelperService"/>) whose data context is the module's view
    /// model, so that dialogs, help and the global mandator find the module of an element.
    /// </summary>
    public class StandardViewControl : UserControl
    {
        public StandardViewControl()
        {
            MvvmHelperService.SetRegisterDataContextAsViewModel(this, true);
        }
    }
}
