using System.Windows;
using System.Windows.Controls;

namespace JallaLin.Images.xaml_icons
{
    /// <summary>
    /// Interaction logic for check-circle.xaml
    /// </summary>
    public partial class check_circle : UserControl
    {
        public check_circle()
        {
            // Builds the canvas and its two paths; without it the icon is empty.
            InitializeComponent();
        }
    }
}
