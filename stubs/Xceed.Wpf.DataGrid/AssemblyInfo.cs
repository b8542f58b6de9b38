// Stand-in for the Xceed WPF DataGrid library: the default styles of the grid parts are in Themes/Generic.xaml.
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
