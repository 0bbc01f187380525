/*
 * Code-behind for a WPF user control whose appearance comes entirely from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace JallaLin.Images.xaml_icons
{
    /// <summary>
    /// Interaction logic for more-horizontal.xaml
    /// </summary>
    public partial class more_horizontal : UserControl
    {
        public more_horizontal()
        {
            InitializeComponent();
        }
    }
}
