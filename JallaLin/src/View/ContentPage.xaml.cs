using System.Windows.Controls;
using JallaLin.ViewModel;

namespace JallaLin.View
{
    /// <summary>
    /// ContentPage.xaml is the Main Page which has frames for content, file and settings entities.
    /// </summary>
    public partial class ContentPage : Page
    {
        // VIEW MODEL
        private ContentVM viewModel;

        // CONSTRUCTOR
        /// <summary>
        /// sets the content frame of project overview page to the parent frame
        /// </summary>
        /// <param name="mainFrame">represents parent frame</param>
        public ContentPage(Frame mainFrame)
        {
            InitializeComponent();
            // This has to come after InitializeComponent, because the ContentFrame field is only
            // set once the XAML has loaded.
            viewModel = new ContentVM(ContentFrame,mainFrame);
            DataContext = viewModel;
        }
    }
}
