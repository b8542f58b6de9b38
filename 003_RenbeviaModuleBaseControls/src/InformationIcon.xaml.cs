using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// Interaction logic for InformationIcon.xaml
    /// </summary>
    public partial class InformationIcon
    {
        public InformationIcon()
        {
            InitializeComponent();
        }
    }
}
