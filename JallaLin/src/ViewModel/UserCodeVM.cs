using AlreLix.Log;
using AlreLix.Model;
using AlreLix.REST;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using JallaLin.Helpers;
using JallaLin.Model;

namespace JallaLin.ViewModel
{
    class UserCodeVM : NotifyPropertyChangedBase
    {
        private Frame mainFrame;
        private static Logger myLogger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public UserCodeVM(Frame mainFrame)
        {
            // GoToAuthLogin uses MainFrame after awaiting LogIn, so MainFrame must be assigned by
            // the time that await resumes.
            this.GoToAuthLoginCommand.Execute(null);
            this.MainFrame = mainFrame;
            this.ShowUserCodeCommand.Execute(null);
        }

        public Frame MainFrame
        {
            get { return this.mainFrame; }
            private set
            {
                this.mainFrame = value;
            }
        }

        private String userCodeCollected;
        public String UserCodeCollected
        {
            get
            {
                return this.userCodeCollected;
            }
            set
            {
                // Only the assignment is conditional. The notification fires on every set.
                if (value != this.userCodeCollected) this.userCodeCollected = value;
                    this.SetPropertyChanged("UserCodeCollected");

            }
        }

        private ICommand goToAuthLoginCommand;
        public ICommand GoToAuthLoginCommand
        {
            get { return this.goToAuthLoginCommand ?? (this.goToAuthLoginCommand = new AwaitableDelegateCommand(this.GoToAuthLogin)); }
        }
        private async Task GoToAuthLogin()
        {

            ErrorMessage err;
            LogInStatus status = await DataProvider.LogIn(out err);
            //Logged in successfully, so the token is saved.
            if (status == LogInStatus.LogIn)
            {
                this.MainFrame.Content = new JallaLin.View.ContentPage(this.MainFrame);
                // The token is saved only after a successful log-in.
                RestService.SaveToken();
            }
            else
            {
                // Any status other than LogIn clears a stored device code and returns to
                // the log-in page.
                String deviceCode = RestService.getDeviceCode();
                // Something went wrong, so we need to get rid of the Device Code.
                if (!String.IsNullOrEmpty(deviceCode))
                {
                    //If it is a new device code and we weren't able to log,
                    //we need to delete the device code on the file.
                    RestService.resetDeviceCode();
                }
                this.MainFrame.Content = new JallaLin.View.LogIn(this.MainFrame);
            }
        }

        private ICommand showUserCodeCommand;
        public ICommand ShowUserCodeCommand
        {
            get { return this.showUserCodeCommand ?? (this.showUserCodeCommand = new DelegateCommand(ShowUserCode)); }
        }
        /// <summary>
        /// The first pass does not query because the string starts empty. That makes at most 24
        /// queries, 2 s apart, over about 48 s before giving up, without blocking the calling thread.
        /// </summary>
        private async void ShowUserCode()
        {
            int MAX_TRIES = 25;
            int SLEEP_BETWEEN_TRIES_IN_SEC = 2;
            string myUserCodeCollected = "";
            for (int i = 0; i < MAX_TRIES; i++)
            {
                if (i != 0)
                {
                    await Task.Delay(SLEEP_BETWEEN_TRIES_IN_SEC * 1000);
                    myUserCodeCollected = await DataProvider.getUserCodeforSignIn();
                }
                if (!(String.IsNullOrEmpty(myUserCodeCollected)))
                {
                    this.UserCodeCollected = myUserCodeCollected;
                    return;
                }
            }
        }
    }
}
