using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// Interaction logic for LabelMinus.xaml
    /// </summary>
    public partial class LabelMinus : UserControl
    {
        public LabelMinus()
        {
            InitializeComponent();
        }
    }
}
