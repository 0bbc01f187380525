using System.Windows.Controls;
using JallaLin.ViewModel;

namespace JallaLin
{
    /// <summary>
    /// The WPF content of the task pane: a frame that MainVM fills with the sign-in page, or with
    /// the content page when a saved token is restored.
    /// </summary>
    public partial class MainForm : UserControl
    {
        public MainForm()
        {
            InitializeComponent();
            DataContext = new MainVM(MainFrame);
        }
    }
}
