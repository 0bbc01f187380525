/*
 * Chooses the first page at startup: content when a stored token restores, otherwise log-in.
 */
using System.Windows.Controls;
using AlreLix.REST;
using JallaLin.Helpers;

namespace JallaLin.ViewModel
{
    class MainVM : NotifyPropertyChangedBase
    {
        public MainVM(Frame mainFrame)
        {
            // Success puts the content page directly into the main frame.
            if ( RestService.RestoreToken())
            {
                mainFrame.Content = new JallaLin.View.ContentPage(mainFrame);
            }
            else
            {
                mainFrame.Content = new JallaLin.View.LogIn(mainFrame);
            }
        }

    }
}
