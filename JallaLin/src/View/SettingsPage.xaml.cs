/*
 * Settings page whose bindings resolve against a new SettingsVM built from the given content
 * frame.
 */
using System.Windows.Controls;
using JallaLin.ViewModel;

namespace JallaLin.View
{
    /// <summary>
    /// SettingsPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsPage : Page
    {
        private SettingsVM viewModel;

        public SettingsPage(Frame contentFrame)
        {
            InitializeComponent();
            // The frame is passed to the view model so it can navigate that frame.
            viewModel = new SettingsVM(contentFrame);
            this.DataContext = viewModel;
        }
    }
}
