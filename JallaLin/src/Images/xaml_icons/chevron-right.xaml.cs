using System.Windows;
using System.Windows.Controls;

namespace JallaLin.Images.xaml_icons
{
    /// <summary>
    /// Interaction logic for chevron-right.xaml
    /// </summary>
    public partial class chevron_right : UserControl
    {
        public chevron_right()
        {
            // Builds the canvas and its single path; without it the icon is empty.
            InitializeComponent();
        }
    }
}
