/*
 * View model for a page that lists workspaces and is backed by DataProvider. The constructor loads
 * all workspaces into ProjectItemCollection. Typing in SearchText clears the selection and filters
 * the default collection view of that list. Selecting a workspace stores it in
 * DataProvider.CurrentWorkspace and replaces the frame's content with a ProjectFiles page, so
 * selection is also navigation.
 */
using AlreLix.Log;
using AlreLix.Model;
using JallaLin.Helpers;
using JallaLin.Model;
using JallaLin.View;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace JallaLin.ViewModel
{
    class ProjectsVM : NotifyPropertyChangedBase
    {
        private static Logger myLogger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Frame contentFrame;
        private bool searchOpened = false;
        private string searchText;
        private ObservableCollection<Workspace> projectItemCollection = new ObservableCollection<Workspace>();
        public Frame ContentFrame
        {
            get => contentFrame;
            private set
            {
                contentFrame = value;
                SetPropertyChanged(nameof(ContentFrame));
            }
        }
        public bool SearchOpened
        {
            get => searchOpened;
            set
            {
                if (searchOpened == value) return;
                searchOpened = value;
                SetPropertyChanged(nameof(SearchOpened));
            }
        }
        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                TextChanged();
                SetPropertyChanged(nameof(SearchText));
            }
        }
        public ObservableCollection<Workspace> ProjectItemCollection
        {
            get => projectItemCollection;
            set
            {
                // Change notification is raised on every set, even when the same collection is
                // assigned again.
                if (value != projectItemCollection) projectItemCollection = value;
                SetPropertyChanged(nameof(ProjectItemCollection));
            }
        }
        Workspace _selectedItem;
        public Workspace SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                // CurrentWorkspace is updated before navigating, so it already holds the selection
                // when the ProjectFiles page is created; a null value clears it and does not
                // navigate.
                DataProvider.CurrentWorkspace = SelectedItem;
                SetPropertyChanged(nameof(SelectedItem));
                if (value != null) NextPage();
            }
        }

        ICommand searchOpenedCommand;
        ICommand searchCommand;
        ICommand nextPageCommand;
        ICommand fillProjectsCommand;
        /// <summary>
        /// Commands are created on first access and then reused.
        /// </summary>
        public ICommand SearchOpenedCommand => searchOpenedCommand ?? (searchOpenedCommand = new DelegateCommand(ChangeSearchOpened));
        public ICommand SearchCommand => searchCommand ?? (searchCommand = new DelegateCommand(DoSearch));
        public ICommand NextPageCommand => nextPageCommand ?? (nextPageCommand = new DelegateCommand(NextPage));

        /// <summary>
        /// VM konstruktor
        /// </summary>
        /// <param name="contentFrame"></param>
        public ProjectsVM(Frame contentFrame)
        {
            // The registry integration state is set before logging starts and before the workspace
            // list is loaded.
            RegistryPdmHelper.SetIntegrationStateAfterPdmInstall();
            myLogger.Start("contentFrame for get all workspaces");
            ContentFrame = contentFrame;
            FillProjectsCommand.Execute(null);
            myLogger.End();
        }
        public ICommand FillProjectsCommand => fillProjectsCommand ?? (fillProjectsCommand = new DelegateCommand(FillProjectItemCollection));
        private void FillProjectItemCollection()
        {
            // A null result from DataProvider gives an empty list rather than null, so the view
            // and DoSearch get a collection either way.
            var projectItemResult = DataProvider.GetallWorkspaces();
            if (projectItemResult != null)
            {
                projectItemCollection = new ObservableCollection<Workspace>(projectItemResult);
            }
            else
            {
                projectItemCollection = new ObservableCollection<Workspace>();
            }
        }
        private void TextChanged()
        {
            // Clearing the selection first resets CurrentWorkspace to null without navigating;
            // then the filter is reapplied with the new text.
            SelectedItem = null;
            DoSearch();
        }
        private void NextPage()
        {
            ContentFrame.Content = new ProjectFiles(ContentFrame);
        }
        private void DoSearch()
        {
            var lcv = CollectionViewSource.GetDefaultView(ProjectItemCollection);
            // Both sides are upper-cased for a case-insensitive match on each item's ToString().
            // An empty search text matches every item, so the full list shows again.
            var toSearchStr = SearchText.ToUpper();
            lcv.Filter = o => o.ToString().ToUpper().Contains(toSearchStr);
        }
        private void ChangeSearchOpened()
        {
            // Clearing the text first runs TextChanged, which drops the selection and lets every
            // item through the filter before the search panel is toggled.
            SearchText = "";
            SearchOpened = !SearchOpened;
        }
    }
}
