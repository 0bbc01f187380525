using System.Windows.Controls;
using JallaLin.ViewModel;

namespace JallaLin.View
{
    /// <summary>
    /// The sign-in page: its button leads to the user code page.
    /// </summary>
    public partial class LogIn : Page
    {
        public LogIn(Frame mainFrame)
        {
            InitializeComponent();
            DataContext = new LogInVM(mainFrame);
        }
    }
}
