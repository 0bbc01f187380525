/*
 * Shows a tree whose items are each held in a StretchingTreeViewItem, made here unless the item
 * already is one.
 */
using System.Windows;
using System.Windows.Controls;

namespace JallaLin.View
{
    /// <summary>
    /// TreeView whose item containers are StretchingTreeViewItems.
    /// </summary>
    class StretchingTreeView : TreeView
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new StretchingTreeViewItem();
        }

        /// <summary>
        /// An item that is already a StretchingTreeViewItem serves as its own container, so WPF
        /// wraps it in no second one.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is StretchingTreeViewItem;
        }
    }
}
