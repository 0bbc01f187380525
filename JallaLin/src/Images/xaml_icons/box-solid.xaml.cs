using System.Windows;
using System.Windows.Controls;

namespace JallaLin.Images.xaml_icons
{
    /// <summary>
    /// Interaction logic for box-solid.xaml
    /// </summary>
    public partial class box_solid : UserControl
    {
        public box_solid()
        {
            // Builds the canvas and its three paths; without it the icon is empty.
            InitializeComponent();
        }
    }
}
