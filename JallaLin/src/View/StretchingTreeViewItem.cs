/*
 * A TreeViewItem that, once loaded, restores or forces its expansion state based on the selected
 * node id from ProjectFiles, and trims one column from its template grid. Node ids are read by
 * reflection from each item's DataContext, choosing the property by the presence of Type or
 * FileType members. Generated child containers are of the same class, so every nested level runs
 * the same Loaded logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System;
using AlreLix.Model;
using AlreLix.REST;
using JallaLin.ViewModel;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Resources;
using JallaLin;
using MessageBox = System.Windows.MessageBox;

namespace JallaLin.View
{
    class StretchingTreeViewItem :  TreeViewItem
    {
        public StretchingTreeViewItem()
        {
            // Expansion is decided in Loaded because the parent and template parts only exist in
            // the visual tree from then on.
            Loaded += StretchingTreeViewItem_Loaded;
        }

        private void IterateTreeViewItems_Loaded(object sender, RoutedEventArgs e)
        {
            GetContainers();
        }
        private void GetContainers()
        {
            // Both collections are built here but not kept or returned.
            Collection<TreeViewItem> thisContainers = GetAllItemContainers(this);
            TreeViewItem firstTreeViewItem = ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
            if (firstTreeViewItem != null)
            {
                Collection<TreeViewItem> firstTreeViewItemContainers = GetAllItemContainers(firstTreeViewItem);
            }
        }
        /// <summary>
        /// Depth-first, pre-order walk: each realized container is added before its own
        /// descendants. ContainerFromIndex yields null for items with no generated container, so
        /// those items and their whole subtrees are skipped.
        /// </summary>
        private Collection<TreeViewItem> GetAllItemContainers(ItemsControl itemsControl)
        {
            Collection<TreeViewItem> containers = new Collection<TreeViewItem>();
            for (int i = 0; i < itemsControl.Items.Count; i++)
            {
                TreeViewItem container = itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                if (container != null)
                {
                    containers.Add(container);
                    Collection<TreeViewItem> childContainers = GetAllItemContainers(container);
                    foreach (TreeViewItem childContainer in childContainers)
                    {
                        containers.Add(childContainer);
                    }
                }
            }
            return containers;
        }
        /// <summary>
        /// A node counts as a revision only when its DataContext has no Type property but does have
        /// a FileType property. The DataContext must be non-null, since GetType is called on it.
        /// </summary>
        public static bool isItRevisionNode(TreeViewItem treeViewItem)
        {
            bool isRevisionNode = false;
            var nodeType = treeViewItem.DataContext.GetType().GetProperty("Type");
            if (nodeType == null)
            {
                //This is the cases when it is a revision node
                var nodeFileType = treeViewItem.DataContext.GetType().GetProperty("FileType");
                if (nodeFileType != null)
                {
                    isRevisionNode = true;
                }
            }
            else
            {
                isRevisionNode = false;
            }

            return isRevisionNode;
        }
        /// <summary>
        /// Returns -1 when no case matches. Revision nodes use RevisionId; typed nodes use
        /// DirectoryId for "DIRECTORY" and Id for "VIEWER_MODEL", compared after upper-casing, so
        /// "directory" also matches.
        /// </summary>
        public static int getNodeId(TreeViewItem treeViewItem)
        {
            int nodeId = -1;
            var nodeType = treeViewItem.DataContext.GetType().GetProperty("Type");
            if (nodeType == null )
            {
                //This is the cases when it is a revision node
                var nodeFileType = treeViewItem.DataContext.GetType().GetProperty("FileType");
                if (nodeFileType != null)
                {
                    nodeId = Convert.ToInt32(treeViewItem.DataContext.GetType().GetProperty("RevisionId").GetValue(treeViewItem.DataContext, null));
                }
            } else
            {
                var nType = nodeType.GetValue(treeViewItem.DataContext, null).ToString();
                if (nType.ToUpper() == "DIRECTORY")
                {
                    nodeId = Convert.ToInt32(treeViewItem.DataContext.GetType().GetProperty("DirectoryId").GetValue(treeViewItem.DataContext, null));
                }
                else if (nType.ToUpper() == "VIEWER_MODEL")
                {
                    nodeId = Convert.ToInt32(treeViewItem.DataContext.GetType().GetProperty("Id").GetValue(treeViewItem.DataContext, null));
                }
            }

            return nodeId;
        }

        //This is where we set the Expanded property depending on whether it should be expanded or not.
        //It could be expanded due to it having been already expanded by the user,
        //Or if any of the child nodes are the selected nodeId.
        void StretchingTreeViewItem_Loaded(object sender, RoutedEventArgs e)
        {
            int nodeId = StretchingTreeViewItem.getNodeId(e.OriginalSource as TreeViewItem);
            int selectedNodeId = ProjectFiles.getSelectedNodeId();
            // When the nearest tree ancestor is the StretchingTreeView itself, this item is
            // top-level and acts on its own expansion instead.
            ItemsControl parent = this.GetTreeViewItemParent(this);
            StretchingTreeViewItem item = parent as StretchingTreeViewItem;
            if (item == null)
            {
                item = this;
            }
            // No visual children means the template is not applied yet.
            if (this.VisualChildrenCount <= 0)
            {
                try
                {
                    // The current state is captured before UpdateLayout and restored afterwards,
                    // unless this node is the selected one, which forces expansion. Any exception
                    // from this block is swallowed.
                    bool isExpanded = item.IsExpanded;
                    parent.UpdateLayout();

                    if (nodeId == selectedNodeId)
                    {
                        item.IsExpanded = true;
                    }
                    else
                    {
                        item.IsExpanded = isExpanded;
                    }
                } catch (Exception)
                {

                }
            }
            if (this.VisualChildrenCount > 0)
            {
                //This, in theory should only happen for the directory that we added the latest one.
                if (nodeId == selectedNodeId)
                {
                    item.IsExpanded = true;
                    this.IsExpanded = true;
                }
                Grid g = this.GetVisualChild(0) as Grid;
                // Checking for exactly three columns means only the first load removes one; a
                // later Loaded finds two and leaves the grid alone. For columns 0, 1, 2, the one
                // at index 1 is removed and the former third becomes index 1.
                if (g != null && g.ColumnDefinitions.Count == 3)
                {
                    g.ColumnDefinitions.RemoveAt(1);
                }
            }
        }
        public ItemsControl GetTreeViewItemParent(StretchingTreeViewItem item)
        {
            // Walks up visual parents, past template elements, until the first
            // StretchingTreeViewItem or StretchingTreeView.
            DependencyObject parent = VisualTreeHelper.GetParent(item);
            while (!(parent is StretchingTreeViewItem || parent is StretchingTreeView))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as ItemsControl;
        }
        public ItemsControl GetTreeViewItemChild(StretchingTreeViewItem item)
        {
            // Follows only the first visual child at each level until it reaches a
            // StretchingTreeViewItem or StretchingTreeView.
            DependencyObject child = VisualTreeHelper.GetChild(item, 0);
            while (!(child is StretchingTreeViewItem || child is StretchingTreeView))
            {
                child = VisualTreeHelper.GetChild(child, 0);
            }
            return child as ItemsControl;
        }
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each child container is again a StretchingTreeViewItem, so the Loaded logic applies
            // at every depth.
            return new StretchingTreeViewItem();
        }
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is StretchingTreeViewItem;
        }
    }
}
