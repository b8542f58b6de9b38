// Stand-in for the DMS module's file properties view (see PropertiesLegacyView.xaml).
using System.Windows.Controls;

namespace Renbevia.Dms.Library
{
    public partial class PropertiesLegacyView : UserControl
    {
        public PropertiesLegacyView()
        {
            this.InitializeComponent();
        }
    }
}
