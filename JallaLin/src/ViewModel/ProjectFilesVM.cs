/*
 * Drives the project files page of a workspace. It loads the workspace's file and directory tree
 * through DataProvider and RestService into Items, then keeps it current by merging fresh server
 * data into the existing nodes. It also runs upload, new-revision, download and open actions on
 * the selected node. A DispatcherTimer and every action trigger UpdateCollectionCommand, and the
 * IsRefreshing flag lets only one refresh run at a time. The part of the tree a refresh requests
 * comes from shared state: lastExpandedNodeId and lastExpandedNodeType name a single node, and
 * when they are cleared the whole tree plus every directory recorded in lastExpandedNodeInfo is
 * fetched, with files matched by AssetId and directories by DirectoryId during the merge.
 */
using AlreLix.Model;
using AlreLix.REST;
using JallaLin.Helpers;
using JallaLin.Helpers.ExtensionMethods;
using JallaLin.Model;
using JallaLin.Properties;
using JallaLin.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using SysForm = System.Windows.Forms;

namespace JallaLin.ViewModel
{
    /// <summary>
    /// Change notifications go through SetPropertyChanged from NotifyPropertyChangedBase, so each
    /// bindable setter below passes its own property name as a string, and that string has to match
    /// the property for the view to update.
    /// </summary>
    class ProjectFilesVM : NotifyPropertyChangedBase
    {
        private ExMessage exMessage = new ExMessage();
        /// <summary>
        /// Guards UpdateProjectFilesCollection: while it is true, any further refresh request
        /// returns at once instead of running alongside the current one.
        /// </summary>
        private bool isRefreshing = false;
        /// <summary>
        /// When false, a refresh still sends its requests and reads the models, but leaves Items
        /// untouched; it is changed only through SetUpdateTreeRecursive.
        /// </summary>
        private bool UpdateTreeRecursively = true;
        /// <summary>
        /// Static, so all instances share one source and token; each constructor call replaces
        /// both, and the initial fill and every refresh pass token on.
        /// </summary>
        public static CancellationTokenSource tokenSource;
        public static CancellationToken token;
        private readonly IDialogService dialogService;
        private Frame contentFrame;
        private string projectName;
        /// <summary>
        /// Periodic refresh timer; its interval comes from Config.xml, and the end of every refresh
        /// calls Reset on it.
        /// </summary>
        private DispatcherTimer timer;
        private bool isPdmInfoActive = false;
        /// <summary>
        /// Together with lastExpandedNodeType, names the single node whose children the next
        /// refresh requests; -1 with an empty type means a full tree refresh instead.
        /// </summary>
        private int lastExpandedNodeId = -1;
        private string lastExpandedNodeType = "";

        /// <summary>
        /// Maps node ids to a node type. On every full tree refresh each entry is requested again
        /// with getAllChildren, so directories recorded here keep their children loaded; entries
        /// are only ever added in this class.
        /// </summary>
        public Dictionary<int, string> lastExpandedNodeInfo = new Dictionary<int, string>();
        /// <summary>
        /// Indicates whether a files collection is being refreshed.
        /// </summary>
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            private set
            {
                isRefreshing = value;
                SetPropertyChanged("IsRefreshing");
            }
        }
        /// <summary>
        /// Nested frame for the project files pages.
        /// </summary>
        public Frame ContentFrame
        {
            get { return contentFrame; }
            private set
            {
                contentFrame = value;
                SetPropertyChanged("ContentFrame");
            }
        }
        /// <summary>
        /// indicated whether the checkBox button for the PdmInfo sidePanel is active
        /// </summary>
        public bool IsPdmInfoActive
        {
            get { return isPdmInfoActive; }
            set
            {
                isPdmInfoActive = value;
                SetPropertyChanged("IsPdmInfoActive");
            }
        }
        /// <summary>
        /// Project name. Displays in the title.
        /// </summary>
        public string ProjectName
        {
            get { return projectName; }
            private set
            {
                projectName = value;
                SetPropertyChanged("ProjectName");
            }
        }
        /// <summary>
        /// Workspace id
        /// </summary>
        public int WorkspaceId { get; private set; }
        /// <summary>
        /// Checked before opening or downloading; when it is false, ProjectOwnerEmail is appended
        /// to the warning that is shown instead.
        /// </summary>
        public bool IsDownloadingAllowed { get; private set; }
        public string ProjectOwnerEmail { get; private set; }

        private bool uploadOtherFileVisibility = false;
        public bool UploadOtherFileVisibility
        {
            get { return uploadOtherFileVisibility; }
            set
            {
                uploadOtherFileVisibility = value;
                SetPropertyChanged("UploadOtherFileVisibility");
            }
        }

        private bool uploadCurrentFileVisibility = false;
        public bool UploadCurrentFileVisibility
        {
            get { return uploadCurrentFileVisibility; }
            set
            {
                uploadCurrentFileVisibility = value;
                SetPropertyChanged("UploadCurrentFileVisibility");
            }
        }

        private object _selectedItem = null;
        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // The comparison on object is by reference, so assigning the same node again
                // raises no notification.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    SetPropertyChanged("SelectedItem");
                }
            }
        }

        private ObservableCollection<NodeEntity> _items = new ObservableCollection<NodeEntity>();
        public ObservableCollection<NodeEntity> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                SetPropertyChanged("Items");

            }
        }

        /// <summary>
        /// Merges one server subtree into the matching node of Items. For a directory, its children
        /// are appended as DirectoryNode or FileNode according to their Type, compared
        /// case-insensitively. For a viewer model, a new FileNode carrying a copy of the revisions
        /// is merged through UpdateFile. The search stops at the first top-level item whose subtree
        /// contains the id; if nodeType is neither kind, the search continues through the remaining
        /// items and changes nothing.
        /// </summary>
        public void updateItems(TreeStructure updatedTree, string nodeType)
        {
            for(int cursor = 0; cursor<Items.Count; cursor++)
            {
                Type t = Items[cursor].GetType();

                NodeEntity node = null;
                NodeEntity parent = null;
                // These are exact type checks, so a subclass of either node type matches neither
                // branch. The parent lookup happens only under directory roots, which means a file
                // root always leaves parent null.
                if (t.Equals(typeof(DirectoryNode)))
                {
                    node = (Items[cursor] as DirectoryNode).Find(updatedTree.Id);
                    parent = (Items[cursor] as DirectoryNode).Find(Convert.ToInt32(updatedTree.parent_id));
                }
                else if (t.Equals(typeof(FileNode)))
                {
                    node = (Items[cursor] as FileNode).Find(updatedTree.Id);
                }

                if (node != null)
                {
                    // Recording the node here makes the next UpdateProjectFilesCollection request
                    // only this node's children instead of the whole tree.
                    lastExpandedNodeType = nodeType;
                    lastExpandedNodeId = updatedTree.Id;
                    if(nodeType.ToUpper().Equals("DIRECTORY"))
                    {
                        for (int i = 0; i < updatedTree.Children.Length; i++)
                        {
                            if (updatedTree.Children[i].Type.ToUpper() == "DIRECTORY")
                            {
                                (node as DirectoryNode).Children.Add(new DirectoryNode(updatedTree.Children[i]));
                            }
                            else {
                                (node as DirectoryNode).Children.Add(new FileNode(updatedTree.Children[i]));
                            }
                        }
                        break;
                    }
                    else if (nodeType.ToUpper().Equals("VIEWER_MODEL"))
                    {
                        FileNode fnode = new FileNode(updatedTree);
                        // The revisions are copied into a new array, so the node does not share
                        // the server tree's array; VersionCount then equals its length, for
                        // example 3 revisions give VersionCount 3.
                        fnode.Revisions = new RevisionDetails_V2[updatedTree.Revisions.Length];
                        Array.Copy(updatedTree.Revisions, fnode.Revisions, updatedTree.Revisions.Length);
                        fnode.AssetId = updatedTree.Id;
                        fnode.VersionCount = updatedTree.Revisions.Length;
                        fnode.ProjectId = WorkspaceId;
                        
                        // With a parent found, the file is merged among its siblings; otherwise it
                        // is treated as a top-level entry of Items.
                        if (parent != null)
                        {
                            UpdateFile((parent as DirectoryNode).Children, fnode);
                        }
                        else
                        {
                            UpdateFile(Items, fnode);
                        }

                        break;
                    }
                }
            }
        }
        /// <summary>
        /// DataProvider.CurrentWorkspace must already be set, because name, id and download
        /// permission are read from it. The token is created before FillCollectionCommand runs,
        /// since the fill passes that token to GetProjectModelsAsync.
        /// </summary>
        public ProjectFilesVM(Frame contentFrame, IDialogService dialogService)
        {
            ContentFrame = contentFrame;
            this.dialogService = dialogService;
            // Lets the name of the file being uploaded appear in CurrentUploadingFile;
            // StopAndRecreateTimer removes this handler again.
            RestService.FileStartUploading += Uploading;
            ProjectName = DataProvider.CurrentWorkspace.Name;
            WorkspaceId = DataProvider.CurrentWorkspace.Id;
            IsDownloadingAllowed = DataProvider.CurrentWorkspace.downloading_allowed;
            Items = new ObservableCollection<NodeEntity>();
            tokenSource = new CancellationTokenSource();
            token = tokenSource.Token;
            InitializeRefreshTimer();
            IsPdmInfoActive = RegistryPdmHelper.UsePdmFunctionality();
            // ICommand.Execute returns void, so the constructor does not wait for the tree to
            // arrive.
            FillCollectionCommand.Execute(null);
        }

        /// <summary>
        /// Sets the refreshing flag for project files and resets the timer.
        /// </summary>
        /// <param name="refreshing">A value of <c>true</c> if entire collection is being updated;
        /// otherwise, <c>false</c>.</param>
        private void SetRefreshing(bool refreshing)
        {
            IsRefreshing = refreshing;
            // Only the end of a refresh calls Reset on the timer; starting a refresh leaves the
            // timer alone.
            if (!refreshing) timer.Reset();
        }

        public void SetUpdateTreeRecursive(bool updateTreeRecur)
        {
            UpdateTreeRecursively = updateTreeRecur;
        }

        /// <summary>
        /// Creates and configures timer instance.
        /// </summary>
        private void InitializeRefreshTimer()
        {
            try
            {
                timer = new DispatcherTimer();
                timer.Tick += timer_Tick;
                // Config.xml is looked up beside the executing assembly rather than in the working
                // directory; CodeBase is a URI, so it is turned into a local path first.
                string pathString = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath) + "\\Config.xml";
                XmlReader reader = new XmlReader(pathString);

                // GetTimeout is read as seconds, for example 30 gives a 30-second tick. Any
                // exception in this method, such as a missing or unreadable file, is swallowed,
                // and the timer is then not started.
                timer.Interval = TimeSpan.FromSeconds(reader.GetTimeout());
                timer.Start();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Occurs on every tick.
        /// Updates collection of project files.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // A tick that lands while DataProvider reports Busy is skipped, not queued, so the
            // next refresh waits for the following tick.
            if (!DataProvider.Busy)
                UpdateCollectionCommand.Execute(null);
        }

        #region Commands

        private ICommand deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                return deleteCommand ?? (deleteCommand = new DelegateCommand(DeleteClick));
            }
        }

        private void DeleteClick()
        {
            Revision rev = SelectedItem as Revision;
            if (rev != null)
            {
            }
        }
        /////////////////New version of current 

        private ICommand newVerCurFileCommand;
        /// <summary>
        /// Creates new revision of a current file.
        /// </summary>
        public ICommand NewVerCurFileCommand
        {
            get
            {
                return newVerCurFileCommand ?? (newVerCurFileCommand = new AwaitableDelegateCommand(NewVerCurFile));
            }
        }
        /// <summary>
        /// Adds a revision to the selected file from the current document. It checks existence on
        /// the server first, then points the last expanded node at the file so the following
        /// refresh fetches only that file.
        /// </summary>
        private async Task NewVerCurFile()
        {

            FileNode file = SelectedItem as FileNode;

            if (file != null)
            {
                // FileExistsAsync has three outcomes: false shows a warning, true uploads a new
                // revision, and null returns without any refresh.
                bool? existsOnServer = await DataProvider.FileExistsAsync(file);
                if (existsOnServer == false)
                {
                    MessageBox.Show(Resources.FileNotExist, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (existsOnServer == true)
                {
                    await DataProvider.UploadAsync(UploadType.RevisionCurrent, file);
                    // Overwrites the file name that the Uploading handler set while the upload was
                    // running.
                    CurrentUploadingFile = Resources.Loading;
                }
                else
                    return;
                // With type viewer_model and this file's id, the next refresh calls getAllChildren
                // for this file alone instead of requesting the whole tree.
                this.lastExpandedNodeId = file.Id;
                this.lastExpandedNodeType = "viewer_model";
                UpdateCollectionCommand.Execute(null);

            }

        }

        /////////////////New version of other 

        private ICommand newVerOthFileCommand;
        /// <summary>
        /// Creates new revision of another file.
        /// </summary>
        public ICommand NewVerOthFileCommand
        {
            get
            {
                return newVerOthFileCommand ?? (newVerOthFileCommand = new AwaitableDelegateCommand(NewVerOthFileAsync));
            }
        }
        private async Task NewVerOthFileAsync()
        {
            FileNode file = SelectedItem as FileNode;
            if (file != null)
            {
                bool? existsOnServer = await DataProvider.FileExistsAsync(file);
                if (existsOnServer == false)
                {
                    MessageBox.Show(Resources.FileNotExist, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (existsOnServer == true)
                {
                    // If the dialog is cancelled nothing is uploaded, but the file is still
                    // recorded as the last expanded node and the refresh still runs.
                    if (dialogService.OpenFileDialog())
                    {
                        await DataProvider.UploadAsync(UploadType.RevisionOther, file, dialogService.FilePath);
                        CurrentUploadingFile = Resources.Loading;
                    }
                }
                else
                    return;
                this.lastExpandedNodeId = file.Id;
                this.lastExpandedNodeType = "viewer_model";
                UpdateCollectionCommand.Execute(null);
            }

        }

        private ICommand openCommand;
        /// <summary>
        /// Opens a selected file in SolidWorks.
        /// </summary>
        public ICommand OpenCommand
        {
            get
            {
                return openCommand ?? (openCommand = new AwaitableDelegateCommand(OpenFileAsync));
            }
        }
        /// <summary>
        /// Downloads the selected file or revision into a new temporary folder, unpacks it when it
        /// is a zip, and hands the parent file to Helpers.Utils.OpenInSW. Errors are shown to the
        /// user and logged.
        /// </summary>
        private async Task OpenFileAsync()
        {
            RestService.myLogger.Start("Opening file in SolidWorks, checking if downloading is allowed for the current workspace");
            if (!IsDownloadingAllowed)
            {
                ExMessage.ShowStaticWarning(Resources.DownloadWarning + " " + ProjectOwnerEmail);
                RestService.myLogger.End("");
                return;
            }
            // Stays -1 unless the selection is a file, which gives its current revision, or a
            // revision entry; any other selection makes the method do nothing further.
            long currentRevision = -1;


            if (SelectedItem is FileNode fn)
            {
                currentRevision = fn.CurrentRevision;
                this.lastExpandedNodeId = fn.Id;
                this.lastExpandedNodeType = "viewer_model";
            }
            else if (SelectedItem is RevisionDetails_V2 r)
            {
                currentRevision = r.RevisionId;
            }
            if (currentRevision >= 0)
            {

                try
                {
                    // Each open gets a new GUID-named subfolder under the temp folder, so files
                    // from earlier opens are not overwritten.
                    string mainFolder = Path.Combine(Path.GetTempPath(), Utils.MiveNoTempFolder);

                    if (!Directory.Exists(mainFolder))
                        Directory.CreateDirectory(mainFolder);

                    string newFolder = Guid.NewGuid().ToString();

                    string folder = Path.Combine(mainFolder, newFolder);
                    if (!Directory.Exists(folder))
                        Directory.CreateDirectory(folder);

                    IsDownloading = true;
                    CurrentUploadingFile = Resources.Loading;
                    UpdateCollectionCommand.Execute(null);
                    // For a file, the third argument is lastExpandedNodeId, which was just set to
                    // that file's Id; for a revision entry it is -1.
                    var info = RestService.DownloadFile(WorkspaceId, currentRevision, (SelectedItem is FileNode)?lastExpandedNodeId:-1);
                    // Names sent by the server go through CombineWithinFolder, so a name that
                    // resolves outside the new folder throws instead of being written.
                    string fileName = CombineWithinFolder(folder, info.FileName);
                    using (var wc = new WebClient())
                    {
                        wc.DownloadProgressChanged += wc_DownloadProgressChanged;
                        wc.DownloadFileCompleted += wc_DownloadFileCompleted;
                        await wc.DownloadFileTaskAsync(new Uri(info.DownloadLink), fileName);
                    }

                    // A zip download is extracted into the same folder, and ParentFile is then
                    // resolved within that folder.
                    if (Path.GetExtension(info.FileName).ToUpper() == ".ZIP")
                        ZipFile.ExtractToDirectory(fileName, folder);

                    if (!Helpers.Utils.OpenInSW(CombineWithinFolder(folder, info.ParentFile)))
                        exMessage.ShowError(Resources.SWOpenError);
                }
                catch (Exception ex)
                {
                    // IsDownloading is cleared here because a failure before the download starts
                    // never reaches wc_DownloadFileCompleted.
                    IsDownloading = false;
                    exMessage.ShowError(ex.Message);
                    RestService.myLogger.Error("Exception : " + ex.Message);
                    RestService.myLogger.End("");
                }
            }
        }

        private ICommand downloadCommand;
        /// <summary>
        /// Downloads a selected file.
        /// </summary>
        public ICommand DownloadCommand
        {
            get
            {
                return downloadCommand ?? (downloadCommand = new AwaitableDelegateCommand(DownloadFileAsync));
            }
        }
        /// <summary>
        /// Uses the same selection rules as OpenFileAsync, but saves into a folder the user picks
        /// and neither unpacks nor opens the file; cancelling the folder dialog does nothing.
        /// </summary>
        private async Task DownloadFileAsync()
        {
            if (!IsDownloadingAllowed)
            {
                ExMessage.ShowStaticWarning(Resources.DownloadWarning + " " + ProjectOwnerEmail);
                return;
            }
            long currentRevision = -1;

            if (SelectedItem is FileNode fn)
            {
                currentRevision = fn.CurrentRevision;
                this.lastExpandedNodeId = fn.Id;
                this.lastExpandedNodeType = "viewer_model";
            }
            else if (SelectedItem is RevisionDetails_V2 r)
            {
                currentRevision = r.RevisionId;
            }
            if (currentRevision >= 0)
            {

                try
                {

                    using (var dlg = new SysForm.FolderBrowserDialog())
                    {
                        var result = dlg.ShowDialog();
                        if (result == SysForm.DialogResult.OK)
                        {
                            IsDownloading = true;
                            CurrentUploadingFile = Resources.Loading;
                            UpdateCollectionCommand.Execute(null);
                            var info = RestService.DownloadFile(WorkspaceId, currentRevision, (SelectedItem is FileNode) ? lastExpandedNodeId : -1);
                            using (var wc = new WebClient())
                            {
                                wc.DownloadProgressChanged += wc_DownloadProgressChanged;
                                wc.DownloadFileCompleted += wc_DownloadFileCompleted;
                                await wc.DownloadFileTaskAsync(new Uri(info.DownloadLink), CombineWithinFolder(dlg.SelectedPath, info.FileName));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    IsDownloading = false;
                    exMessage.ShowError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Resolves relativePath under baseFolder and throws IOException if the result falls
        /// outside it. For example, with baseFolder C:\Temp\A, the path sub\x.dat gives
        /// C:\Temp\A\sub\x.dat, while ..\x.dat resolves to C:\Temp\x.dat and throws.
        /// </summary>
        private static string CombineWithinFolder(string baseFolder, string relativePath)
        {
            // The trailing separator stops a sibling such as C:\Temp\A2 from passing the prefix
            // test for C:\Temp\A.
            string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            // The comparison ignores case, which matches how Windows treats paths.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Invalid file path: " + relativePath);
            return fullPath;
        }

        private bool isDownloading = false;
        /// <summary>
        /// Gets a value that indicates whether file is being downloaded or not.
        /// </summary>
        public bool IsDownloading
        {
            get { return isDownloading; }
            private set
            {
                isDownloading = value;
                SetPropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// WebClient raises this event whether the download succeeds, fails or is cancelled, so the
        /// flag is cleared in each case.
        /// </summary>
        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            IsDownloading = false;
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Shows the Loading text followed by the percentage, for example ": 42%". The refresh
            // it triggers is dropped whenever one is already running, because of the IsRefreshing
            // guard.
            CurrentUploadingFile = string.Format("{0}: {1}%", Resources.Loading, e.ProgressPercentage);
            UpdateCollectionCommand.Execute(null);
        }

        private ICommand delAllVerCommand;
        public ICommand DelAllVerCommand
        {
            get
            {
                return delAllVerCommand ?? (delAllVerCommand = new DelegateCommand(DelAllVersions));
            }
        }

        private void DelAllVersions()
        {
            NodeEntity file = SelectedItem as NodeEntity;
            if (file != null)
            {
            }
        }

        private ICommand prevPageCommand;
        /// <summary>
        /// Redirects user to the previous page.
        /// </summary>
        public ICommand PrevPageCommand
        {
            get
            {
                return prevPageCommand ?? (prevPageCommand = new DelegateCommand(PrevPage));
            }
        }
        /// <summary>
        /// Proceeds only when the frame has navigation history, and then swaps in a new Projects
        /// page instead of navigating back.
        /// </summary>
        private void PrevPage()
        {
            if (ContentFrame.NavigationService.CanGoBack)
            {
                ContentFrame.Content = new Projects(ContentFrame);
            }
        }

        private async Task FillProjectFilesCollection()
        {
            try
            {
                DataProvider.PassedSuccessfully = true;
                // Cancellation through token is swallowed, which leaves Items as it was and keeps
                // the upload buttons hidden.
                List<NodeEntity> files = await DataProvider.GetProjectModelsAsync(token);
                SetProjFilesCollectionSafely(files);
                EnableButtons();
            }
            catch (TaskCanceledException)
            {
            }
        }

        private void EnableButtons()
        {
            UploadCurrentFileVisibility = true;
            UploadOtherFileVisibility = true;
        }

        /// <summary>
        /// A null list keeps whatever Items already holds. A non-null list replaces the collection
        /// object, which raises a change for Items so the view rebinds.
        /// </summary>
        private void SetProjFilesCollectionSafely(List<NodeEntity> files)
        {
            if (files != null)
            {
                Items = new ObservableCollection<NodeEntity>(files);
            }
            else
            {
                if (Items == null)
                    Items = new ObservableCollection<NodeEntity>();
            }
        }

        private ICommand fillCollectionCommand;
        /// <summary>
        /// Executes at project files view file creation.
        /// Fills collection of project files.
        /// </summary>
        public ICommand FillCollectionCommand
        {
            get
            {
                return fillCollectionCommand ?? (fillCollectionCommand = new AwaitableDelegateCommand(FillProjectFilesCollection));
            }
        }

        private ICommand cancelUploadCommand;
        /// <summary>
        /// Cancel file uploading.
        /// </summary>
        public ICommand CancelUploadCommand
        {
            get
            {
                return cancelUploadCommand ?? (cancelUploadCommand = new DelegateCommand(CancelUpload));
            }
        }
        private void CancelUpload()
        {
            DataProvider.CancelUpload();
        }

        private ICommand updateCollectionCommand;
        /// <summary>
        /// Updates collection of project files.
        /// Executes by timer and after uploading a file.
        /// </summary>
        public ICommand UpdateCollectionCommand
        {
            get
            {
                return updateCollectionCommand ?? (updateCollectionCommand = new AwaitableDelegateCommand(UpdateProjectFilesCollection));
            }
        }
        /// <summary>
        /// Refreshes the tree by first sending the tree or children requests chosen from the last
        /// expanded node state, then reading the models through DataProvider and merging them into
        /// Items.
        /// </summary>
        public async Task UpdateProjectFilesCollection()
        {
            // Return if a refresh is already in progress
            if (IsRefreshing) return;
            SetRefreshing(true);
            List<NodeEntity> files = null;

            try
            {
                // No single node is targeted here, so the whole tree is requested first, followed
                // by the children of every directory recorded in lastExpandedNodeInfo.
                if (lastExpandedNodeId == -1 && string.IsNullOrEmpty(lastExpandedNodeType))
                {
                    RestService.getTree(WorkspaceId, true);
                    for (int cursor = 0; cursor < lastExpandedNodeInfo.Count; cursor++)
                    {
                        var lastExpandedItem = lastExpandedNodeInfo.ElementAt(cursor);
                        RestService.getAllChildren(WorkspaceId, lastExpandedItem.Key, lastExpandedItem.Value);
                    }
                }
                else
                {
                    RestService.getAllChildren(WorkspaceId, lastExpandedNodeId, lastExpandedNodeType);
                }
                
                DataProvider.SetgoToServer(false);
                files = await DataProvider.GetProjectModelsAsync(token);

                if (UpdateTreeRecursively)
                {
                    UpdateTreeRecursive(files, Items, token);
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception)
            {
                // On any other failure, files holds whatever was fetched before the error; if that
                // is still null, Items stays unchanged.
                SetProjFilesCollectionSafely(files);
            }
            finally
            {
                // Runs on every path, cancellation included, so IsRefreshing does not stay true
                // and the timer is reset.
                SetRefreshing(false);
            }
        }

        /// <summary>
        /// Removal runs first, so the update pass only sees local items the server still returns;
        /// nodes that are neither FileNode nor DirectoryNode are skipped.
        /// ThrowIfCancellationRequested raises OperationCanceledException, which reaches the
        /// general catch in UpdateProjectFilesCollection rather than the TaskCanceledException one.
        /// </summary>
        private void UpdateTreeRecursive(IList<NodeEntity> serverCollection, IList<NodeEntity> localCollection,
    CancellationToken token)
        {
            if (serverCollection == null)
                return;
            // Remove missing items
            RemoveItems(serverCollection, localCollection, token);
            // Update items
            foreach (var item in serverCollection)
            {
                token.ThrowIfCancellationRequested();
                if (item is FileNode)
                {
                    UpdateFile(localCollection, item);
                }
                else if (item is DirectoryNode)
                {
                    UpdateDir(localCollection, item, token);
                }
            }
        }

        /// <summary>
        /// For example, a local file with 3 revisions and a server file with 4 is swapped for the
        /// server node, while two nodes without revisions and with the same name leave the local
        /// node in place.
        /// </summary>
        private void UpdateFile(IList<NodeEntity> localCollection, NodeEntity srvItem)
        {
            if (srvItem is FileNode)
            {
                // Directory entries yield a null AssetId through the ?. operator, so they never
                // match a file here.
                var localItem = localCollection.FirstOrDefault(f => (f as FileNode)?.AssetId == (srvItem as FileNode).AssetId);
                if (localItem == null)
                {
                    localCollection.Add(srvItem);
                }
                else
                {
                    // The local node is replaced, not mutated, when revisions appear for the first
                    // time, their count changes or the name changes. Other changes with the same
                    // count and the same name leave the local node as it is.
                    if (((localItem as FileNode).Revisions == null && (srvItem as FileNode).Revisions != null)
                        || (((srvItem as FileNode).Revisions != null) && ((localItem as FileNode).Revisions != null)
                        && !((localItem as FileNode).Revisions.Length == (srvItem as FileNode).Revisions.Length)))
                    {
                        localCollection[localCollection.IndexOf(localItem)] = srvItem;
                    }
                    else if ((localItem as FileNode).DisplayName != (srvItem as FileNode).DisplayName)
                    {
                        localCollection[localCollection.IndexOf(localItem)] = srvItem;
                    }
                }
            }
        }

        /// <summary>
        /// A renamed directory is replaced together with its whole server subtree. When the name
        /// matches, the local node is kept and its children are merged recursively.
        /// </summary>
        private void UpdateDir(IList<NodeEntity> localCollection, NodeEntity srvItem, CancellationToken token)
        {
            if (srvItem is DirectoryNode)
            {
                var localItem = localCollection.FirstOrDefault(f => (f as DirectoryNode)?.DirectoryId == (srvItem as DirectoryNode).DirectoryId);
                if (localItem == null)
                {
                    localCollection.Add(srvItem);
                    UpdateTreeRecursive((srvItem as DirectoryNode).Children, (localCollection[localCollection.IndexOf(srvItem)] as DirectoryNode).Children, token);
                }
                else
                {
                    if ((localItem as DirectoryNode).DisplayName != (srvItem as DirectoryNode).DisplayName)
                    {
                        localCollection[localCollection.IndexOf(localItem)] = srvItem;
                    }
                    else
                    {
                        UpdateTreeRecursive((srvItem as DirectoryNode).Children, (localCollection[localCollection.IndexOf(localItem)] as DirectoryNode).Children, token);
                    }
                }
            }
        }

        private void RemoveItems(IList<NodeEntity> serverCollection, IList<NodeEntity> localCollection, CancellationToken token)
        {
            NodeEntity serverItem = null;
            // Iterates over a copy, because removing from the collection being enumerated would
            // throw.
            foreach (NodeEntity localItm in localCollection.ToList())
            {
                token.ThrowIfCancellationRequested();
                // Matches by the same keys as the update pass: AssetId for files and DirectoryId
                // for directories.
                if (localItm is FileNode) serverItem = serverCollection.FirstOrDefault(sf => (sf as FileNode)?.AssetId == (localItm as FileNode).AssetId);
                else if (localItm is DirectoryNode) serverItem = serverCollection.FirstOrDefault(sd => (sd as DirectoryNode)?.DirectoryId == (localItm as DirectoryNode).DirectoryId);
                if (serverItem == null) localCollection.Remove(localItm);
            }
        }
        private ICommand uploadCurrentFileCommand;
        public ICommand UploadCurrentFileCommand
        {
            get
            {
                return uploadCurrentFileCommand ?? (uploadCurrentFileCommand = new AwaitableDelegateCommand(UploadCurrentFileAsync));
            }
        }
        /// <summary>
        /// Clearing the last expanded node makes the following refresh a full tree refresh.
        /// </summary>
        private async Task UploadCurrentFileAsync()
        {
            await DataProvider.UploadAsync(UploadType.Current);
            CurrentUploadingFile = Resources.Loading;
            lastExpandedNodeId = -1;
            lastExpandedNodeType = "";
            UpdateCollectionCommand.Execute(null);
        }

        private ICommand uploadDirCurrentCommand;
        public ICommand UploadDirCurrentCommand
        {
            get
            {
                return uploadDirCurrentCommand ?? (uploadDirCurrentCommand = new AwaitableDelegateCommand(UploadDirCurrentAsync));
            }
        }

        private async Task UploadDirCurrentAsync()
        {
            DirectoryNode dir = SelectedItem as DirectoryNode;
            if (dir != null)
            {
                // If the directory no longer exists on the server nothing is uploaded, but the
                // page still refreshes.
                bool dirExists = await DataProvider.DirectoryExists(dir.DirectoryId);
                if (dirExists)
                {
                    await DataProvider.UploadAsync(UploadType.Current, null, null, null, dir.DirectoryId);
                }
                CurrentUploadingFile = Resources.Loading;
                lastExpandedNodeId = -1;
                lastExpandedNodeType = "";
                // Dictionary.Add throws on a duplicate key, hence the check; the key is the node's
                // Id, while the upload used its DirectoryId.
                if (!lastExpandedNodeInfo.ContainsKey(dir.Id))
                {
                    lastExpandedNodeInfo.Add(dir.Id, "DIRECTORY");
                }
                UpdateCollectionCommand.Execute(null);
            }
        }

        private void Uploading(string name)
        {
            // Keeps only the file name, for example C:\work\part.dat shows as part.dat.
            CurrentUploadingFile = Path.GetFileName(name);
        }
        private ICommand uploadOtherFileCommand;
        public ICommand UploadOtherFileCommand
        {
            get
            {
                return uploadOtherFileCommand ?? (uploadOtherFileCommand = new AwaitableDelegateCommand(UploadOtherFileAsync));
            }
        }
        private async Task UploadOtherFileAsync()
        {
            // Uses the same refresh handling as UploadCurrentFileAsync, with the dialog service
            // handed to the upload call.
            await DataProvider.UploadAsync(UploadType.Other, null, null, dialogService);
            CurrentUploadingFile = Resources.Loading;
            lastExpandedNodeId = -1;
            lastExpandedNodeType = "";
            UpdateCollectionCommand.Execute(null);
        }

        private ICommand uploadDirOtherCommand;
        public ICommand UploadDirOtherCommand
        {
            get
            {
                return uploadDirOtherCommand ?? (uploadDirOtherCommand = new AwaitableDelegateCommand(UploadDirOtherAsync));
            }
        }

        /// <summary>
        /// Mirrors UploadDirCurrentAsync, but uploads as Other with the dialog service, and records
        /// the directory so later full refreshes fetch its children.
        /// </summary>
        private async Task UploadDirOtherAsync()
        {
            DirectoryNode dir = SelectedItem as DirectoryNode;
            if (dir != null)
            {
                bool dirExists = await DataProvider.DirectoryExists(dir.DirectoryId);
                if (dirExists)
                {
                    await DataProvider.UploadAsync(UploadType.Other, null, null, dialogService, dir.DirectoryId);
                }
                CurrentUploadingFile = Resources.Loading;
                lastExpandedNodeId = -1;
                lastExpandedNodeType = "";
                if (!lastExpandedNodeInfo.ContainsKey(dir.Id))
                {
                    lastExpandedNodeInfo.Add(dir.Id, "DIRECTORY");
                }
                UpdateCollectionCommand.Execute(null);
            }
        }

        #endregion

        /// <summary>
        /// Starts as a fixed text and is later overwritten by upload file names, Resources.Loading
        /// and download percentages.
        /// </summary>
        private string currentUploadingFile = "Loading...";
        public string CurrentUploadingFile
        {
            get { return currentUploadingFile; }
            set
            {
                currentUploadingFile = value;
                SetPropertyChanged("CurrentUploadingFile");
            }
        }
        /// <summary>
        /// Stop and recreate the DataDispatchTimer, and stop showing the uploading file's name
        /// </summary>
        public void StopAndRecreateTimer()
        {
            // Unsubscribing first stops upload names from reaching this instance. The replacement
            // DispatcherTimer has no Tick handler and is not started, so periodic refreshes stop;
            // any exception is swallowed.
            RestService.FileStartUploading -= Uploading;
            try
            {
                timer.Stop();
                timer = new DispatcherTimer();
            }
            catch
            {

            }
        }
    }
}
