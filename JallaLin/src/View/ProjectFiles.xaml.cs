using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JallaLin.Model;
using JallaLin.ViewModel;
using AlreLix.Model;
using System.Collections.ObjectModel;
using AlreLix.REST;
using System.Reflection;
using JallaLin.Helpers;

namespace JallaLin.View
{
    /// <summary>
    /// ProjectFiles.xaml is the page which contain tree directory structure of the project.
    /// </summary>
    public partial class ProjectFiles : Page
    {
        // VIEW MODEL
        private ProjectFilesVM viewModel;

        /// <summary>
        /// These are static, so every ProjectFiles instance shares them. tvi holds the item that
        /// was expanded last.
        /// </summary>
        public static TreeViewItem tvi;
        /// <summary>
        /// This holds the id used for the last child fetch, or -1 before any fetch.
        /// </summary>
        private static int nodeId;
        /// <summary>
        /// returns the selected node id in the directory structure.
        /// </summary>
        /// <returns>return type int. returns -1 if no node is selected, else returns the id of selected node. </returns>
        public static int getSelectedNodeId() { return nodeId; }

        // CONSTRUCTOR
        /// <summary>
        /// Default constructor and initializes the tree.
        /// </summary>
        public ProjectFiles(Frame contentFrame)
        {
            InitializeComponent();
            viewModel = new ProjectFilesVM(contentFrame, new DefaultDialogService());
            DataContext = viewModel;
            // Reset on each new page, so the first expand after building it always fetches.
            nodeId = -1;
        }

        // We need this event handler, as trivial binding of 
        // TreeViewItem.IsSelected="{Binding IsSelected, Mode=TwoWay, UpdateSourceTrigger=PropertyChanged}"
        // does not work (it compiles but does not work).
        /// <summary>
        ///  passes the selected tree item to the view model
        /// </summary>
        /// <param name="sender"> </param>
        /// <param name="e"> </param>
        public void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            viewModel.SelectedItem = tree.SelectedItem;
        }
        public void RemoveFromLastExpandedList(NodeEntity node)
        {
            // Only nodes recorded on expand are in the dictionary.
            if (viewModel.lastExpandedNodeInfo.ContainsKey(node.Id))
                viewModel.lastExpandedNodeInfo.Remove(node.Id);
        }
        private void TreeViewItem_Collapsed(object sender, RoutedEventArgs e)
        {
            int id = StretchingTreeViewItem.getNodeId(e.OriginalSource as TreeViewItem);
            var collapsedItem = e.OriginalSource as TreeViewItem;

            // DataContext is expected to be a NodeEntity. The cast throws for anything else.
            RemoveFromLastExpandedList((NodeEntity)collapsedItem.DataContext);

            if (collapsedItem.HasItems)
            {
                // Collapsing children raises their own bubbling Collapsed events, which re-enter
                // this handler. That clears the whole subtree from lastExpandedNodeInfo.
                foreach (var item in collapsedItem.Items.Cast<Object>().Select(i => ItemContainerGenerator_Tree(collapsedItem, i)))
                {
                    item.IsExpanded = false;
                }
            }
        }
        /// <summary>
        /// Inside this method we are calling Get service for workspace to retrieve its children.
        /// Once the Get Service is done, we receive the child items and update treeItems. 
        /// Because of Data binding, we update our interface as the data is updated. 
        /// That means our displayed treeview will also be updated.
        /// </summary>
        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            // Revision nodes are leaves, so they neither record nor fetch.
            bool isRevNodeClicked = StretchingTreeViewItem.isItRevisionNode(e.OriginalSource as TreeViewItem);

            if (isRevNodeClicked)
                return;

            tvi = e.OriginalSource as TreeViewItem;

            var workSpaceId = viewModel.WorkspaceId;

            int id = StretchingTreeViewItem.getNodeId(e.OriginalSource as TreeViewItem);
            string type = tvi.DataContext.GetType().GetProperty(nameof(NodeEntity.Type)).GetValue(tvi.DataContext, null).ToString();

            // This is recorded before the early returns, so a node counts as expanded even when
            // its children are already loaded.
            if (!viewModel.lastExpandedNodeInfo.ContainsKey(id))
                viewModel.lastExpandedNodeInfo.Add(id, type);

            // If the same node is re-expanded right after its fetch, no second request is made.
            // Nodes with id -1 always go on to the checks below.
            if (id != -1 && nodeId != -1 && nodeId == id) //  Second condition is added as new node have nodeid=-1
            {
                return;
            }

            // The type string is upper-cased before it is compared with the enum name, so the
            // match ignores case.
            if (type.ToUpper() == nameof(GenericItem.TypeEnum.DIRECTORY))
            {
                PropertyInfo propertyChild = tvi.DataContext.GetType().GetProperty(nameof(DirectoryNode.Children));

                if (propertyChild == null)
                { 
                    return;
                }

                ObservableCollection<NodeEntity> children = (ObservableCollection<NodeEntity>)propertyChild.GetValue(tvi.DataContext,null);

                // Children load once only. A directory that already has children is never fetched
                // again.
                if (children != null && children.Count > 0)
                {
                    return; // Now only trying to get child from directories not having any children
                }
                // Directories are fetched by DirectoryId, while models use Id.
                nodeId = Convert.ToInt32(tvi.DataContext.GetType().GetProperty(nameof(DirectoryNode.DirectoryId)).GetValue(tvi.DataContext, null));
            }
            else if (type.ToUpper() == nameof(GenericItem.TypeEnum.VIEWER_MODEL))
            {
                PropertyInfo propertyChild = tvi.DataContext.GetType().GetProperty(nameof(FileNode.Revisions));

                if (propertyChild == null)
                {
                    return;
                }

                RevisionDetails_V2[] children = (RevisionDetails_V2[])propertyChild.GetValue(tvi.DataContext, null);
                
                if (children != null && children.Length > 0)
                {
                    return; // Now only trying to get revisions from models not having any revisions
                }
                nodeId = Convert.ToInt32(tvi.DataContext.GetType().GetProperty(nameof(NodeEntity.Id)).GetValue(tvi.DataContext, null));
            }
            TreeStructure treeStr = RestService.getAllChildren(workSpaceId, nodeId, type);
            viewModel.updateItems(treeStr, type);
        }

        /// <summary>
        /// Executes the delete command of the view model.
        /// </summary>
        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            viewModel.DeleteCommand.Execute(null);
        }

        private void moreBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {

            // Swallowing the second click keeps it from reaching the TreeViewItem, where a
            // double-click would toggle expansion.
            if (e.ClickCount > 1) {
                e.Handled = true;
            }
        }

       private void MoreRoundedSqare_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {

            if (e.ClickCount > 1) {
                e.Handled = true;
            }
        }
        private void ThisPage_Unloaded(object sender, RoutedEventArgs e) {
            // tokenSource is static, so cancelling it here affects every page that shares it.
            viewModel.StopAndRecreateTimer();
            ProjectFilesVM.tokenSource.Cancel();
        }

        internal static TreeViewItem ItemContainerGenerator_Tree(ItemsControl parent, object item)
        {
            // The item may already be a container, or it may be a data object that has to be
            // mapped to its container.
            TreeViewItem treeItem = item as TreeViewItem;
            if (treeItem != null)
                return treeItem;

            TreeViewItem container = ContainerFromItem_Tree(parent, item);
            if (container == null)
            {
                // The container may not be generated yet. UpdateLayout forces generation, but the
                // result can still be null.
                parent.UpdateLayout();
                container = ContainerFromItem_Tree(parent, item);
            }
            return container;
        }

        internal static TreeViewItem ContainerFromItem_Tree(ItemsControl parent, object item)
        {
            return (TreeViewItem)parent.ItemContainerGenerator.ContainerFromItem(item);
        }
    }
}
