using System.Windows;
using System.Windows.Controls;

namespace JallaLin.Images.xaml_icons
{
    /// <summary>
    /// Interaction logic for password.xaml
    /// </summary>
    public partial class password : UserControl
    {
        public password()
        {
            // Builds the canvas and its two paths; without it the icon is empty.
            InitializeComponent();
        }
    }
}
