using System.Windows;
using System.Windows.Controls;

namespace JallaLin.Images.xaml_icons
{
    /// <summary>
    /// Interaction logic for projects.xaml
    /// </summary>
    public partial class projects : UserControl
    {
        public projects()
        {
            // Builds the canvas and its three paths; without it the icon is empty.
            InitializeComponent();
        }
    }
}
