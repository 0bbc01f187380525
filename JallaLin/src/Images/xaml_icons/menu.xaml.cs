using System.Windows;
using System.Windows.Controls;

namespace JallaLin.Images.xaml_icons
{
    /// <summary>
    /// Interaction logic for menu.xaml
    /// </summary>
    public partial class menu : UserControl
    {
        public menu()
        {
            // Builds the canvas and its three paths; without it the icon is empty.
            InitializeComponent();
        }
    }
}
