/*
 * Code-behind for a page that creates its view model from the hosting frame and makes it the
 * binding source for the page's XAML.
 */
using JallaLin.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace JallaLin.View
{
    public partial class Projects : Page
    {
        #region Private Fields
        ProjectsVM viewModel;
        #endregion Private Fields

        #region Construction
        public
        Projects(Frame contentFrame)
        {
            this.InitializeComponent();
            this.viewModel = new ProjectsVM(contentFrame);
            // Bindings declared in the page's XAML resolve against this view model.
            this.DataContext = this.viewModel;
        }
        #endregion Construction
    }
}
