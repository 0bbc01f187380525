/*
 * View model for the main content page: it keeps the content and main frames and swaps pages into
 * them through lazily built commands. Projects is shown on construction, Settings and log-out
 * replace pages, and update checks use DataProvider version data. The Show flags are derived from
 * the current page type. Most commands do nothing while DataProvider is busy.
 */
using AlreLix.Model;
using JallaLin.Helpers;
using JallaLin.Model;
using JallaLin.View;
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;

namespace JallaLin.ViewModel
{
    class ContentVM : NotifyPropertyChangedBase
    {
        private AppVersion m_appVersion;
        private Frame contentFrame;
        private Frame mainFrame;

        public Frame ContentFrame
        {
            get { return this.contentFrame; }
            private set
            {
                this.contentFrame = value;
                this.SetPropertyChanged("ContentFrame");
            }
        }

        public Frame MainFrame
        {
            get { return this.mainFrame; }
            private set
            {
                this.mainFrame = value;
                this.SetPropertyChanged("MainFrame");
            }
        }

        private Page contentFrameContent;
        public Page ContentFrameContent
        {
            get
            {
                return this.contentFrameContent;
            }
            set
            {
                // The flag setters ignore the value and only raise change notifications, so
                // assigning false here makes bindings re-read the getters for the new page.
                this.contentFrameContent = value;
                this.ShowFilesButton = false;
                this.ShowSettingsButton = false;
                this.SetPropertyChanged("ContentFrameContent");
            }
        }
        public bool ShowFilesButton
        {
            get
            {
                // True only when the exact type of the current page is ProjectFiles; a null page
                // gives false.
                return this.ContentFrameContent?.GetType() == typeof(ProjectFiles);
            }
            set
            {
                this.SetPropertyChanged("ShowFilesButton");
            }
        }

        public bool ShowSettingsButton
        {
            get
            {
                return this.ContentFrameContent?.GetType() == typeof(SettingsPage);
            }
            set
            {
                this.SetPropertyChanged("ShowSettingsButton");
            }
        }

        private ICommand projPageCommand;
        public ICommand ProjPageCommand
        {
            // The command is created on first access and reused afterwards.
            get { return projPageCommand ?? (projPageCommand = new DelegateCommand(this.GoToProj)); }
        }
        private void GoToProj ()
        {
            this.ContentFrameContent = new Projects(this.ContentFrame);
        }

        private ICommand logOutCommand;
        public ICommand LogOutCommand
        {
            get { return this.logOutCommand ?? (this.logOutCommand = new DelegateCommand(this.LogOut)); }
        }
        private void LogOut()
        {
            if ( DataProvider.Busy ) return;
            DataProvider.LogOut();
            // The log-in page replaces the whole main frame, not just the content frame.
            this.MainFrame.Content = new LogIn(this.MainFrame);
        }

        private ICommand updateAppCommand;
        public ICommand UpdateAppCommand
        {
            get { return this.updateAppCommand ?? (this.updateAppCommand = new DelegateCommand(this.UpdateApp)); }
        }
        private void UpdateApp()
        {
            if (DataProvider.Busy) return;
            // Version data is fetched again on each click, which also refreshes the value
            // NeedUpdate reads.
            this.m_appVersion = DataProvider.GetNewVersion();
            // Only an absolute http or https link is launched; a null version, an empty link or
            // any other scheme does nothing.
            if ( !string.IsNullOrEmpty( this.m_appVersion?.DownloadLink ) && IsWebLink( this.m_appVersion.DownloadLink ) ) Process.Start(this.m_appVersion.DownloadLink);
        }

        private static bool IsWebLink(string link)
        {
            Uri uri;
            return Uri.TryCreate(link, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private ICommand settingsCommand;
        public ICommand SettingsCommand
        {
            get { return this.settingsCommand ?? (this.settingsCommand = new DelegateCommand(this.ShowSettings)); }
        }
        private void ShowSettings()
        {
            if (DataProvider.Busy) return;
            this.ContentFrameContent = new SettingsPage(ContentFrame);
        }

        public bool NeedUpdate
        {
            // Computed on each read; it is false when no version data was received.
            get { return this.m_appVersion != null && !this.m_appVersion.IsUpToDate; }
        }

        public ContentVM(Frame contentFrame, Frame mainFrame)
        {
            // Frames are assigned before the command runs, because GoToProj builds the Projects
            // page from ContentFrame.
            this.ContentFrame = contentFrame;
            this.MainFrame = mainFrame;
            this.m_appVersion = DataProvider.GetNewVersion();
            this.ProjPageCommand.Execute(null);
        }
    }

}
