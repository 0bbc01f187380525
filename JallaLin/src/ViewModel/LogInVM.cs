/*
 * View model for the log-in page that holds the main frame and offers a command to replace its
 * content with the user-code page.
 */
using AlreLix.Log;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using JallaLin.Helpers;

namespace JallaLin.ViewModel
{
    class LogInVM : NotifyPropertyChangedBase
    {
        private Frame mainFrame;

        public Frame MainFrame
        {
            get { return this.mainFrame; }
            private set
            {
                this.mainFrame = value;
            }
        }

        ExMessage exMessage = new ExMessage();
        /// <summary>
        /// One static logger is shared by all instances, named after the declaring class type.
        /// </summary>
        private static Logger myLogger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public LogInVM(Frame mainFrame)
        {
            this.MainFrame = mainFrame;
        }

        private ICommand goToUserCodeCommand;
        public ICommand GoToUserCodeCommand
        {
            get { return this.goToUserCodeCommand ?? (this.goToUserCodeCommand = new DelegateCommand(this.GoToUserCode)); }
        }
        private void GoToUserCode()
        {
            // The whole main frame content is replaced, so the log-in page is left behind.
            this.MainFrame.Content = new JallaLin.View.UserCode(this.MainFrame);
        }
    }
}
