using System.Windows.Controls;
using JallaLin.ViewModel;

namespace JallaLin.View
{
    /// <summary>
    /// Shows the code to type on the sign-in page while the sign-in waits for it.
    /// </summary>
    public partial class UserCode : Page
    {
        public UserCode(Frame mainFrame)
        {
            InitializeComponent();
            DataContext = new UserCodeVM(mainFrame);
        }
    }
}
