/*
 * Models a directory in a tree of nodes built from a TreeStructure and searches that tree by Id.
 * The constructor converts the source node's children into Children, so the whole subtree exists
 * once the root is built. Find walks the tree depth-first and returns the first node whose Id
 * matches. FindParent uses Find on each child to pick the branch to descend, and returns the
 * directory that directly holds the match.
 */
using AlreLix.Model;
using JallaLin.Helpers;
using System.Collections.ObjectModel;

namespace JallaLin.Model
{
    public class DirectoryNode : NodeEntity
    {
        /// <summary>
        /// DirectoryNode konstruktor
        /// </summary>
        /// <param name="treeNode"></param>
        public DirectoryNode(TreeStructure treeNode) : base(treeNode)
        {
            DirectoryId = treeNode.Id;
            Children = new ObservableCollection<NodeEntity>(TypeConverter.ConvertChildrenRecursively(treeNode));
        }
        public ObservableCollection<NodeEntity> Children { get; set; }
        public long DirectoryId { get; set; }

        /// <summary>
        /// Find parent directory
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public NodeEntity FindParent(int nodeId)
        {
            return FindParent(this, nodeId);
        }
        public NodeEntity FindParent(NodeEntity node, int nodeId)
        {
            // Type is compared upper-cased, so "Directory" and "DIRECTORY" are both treated as
            // directories; a Type other than these two names yields null.
            if (node.Type.ToUpper() == "DIRECTORY")
            {
                var dirNode = node as DirectoryNode;
                if (dirNode.Id == nodeId)
                    return null;

                // Find searches the whole subtree: a direct child gives this directory, a node further
                // down gives the parent found below that child. A directory whose own Id matches
                // returns null.
                foreach (NodeEntity child in dirNode.Children)
                {
                    var result = Find(child, nodeId);
                    if (result != null)
                        return result == child ? dirNode : FindParent(child, nodeId);
                }
            }
            else if (node.Type.ToUpper() == "VIEWER_MODEL")
            {
                var fileNode = node as FileNode;
                if (fileNode.Id == nodeId)
                    return node;
            }
            return null;
        }
        public override NodeEntity Find(int nodeId)
        {
            return Find(this, nodeId);
        }
        public override NodeEntity Find(NodeEntity node, int nodeId)
        {
            if (node.Type.ToUpper() == "DIRECTORY")
            {
                var dirNode = node as DirectoryNode;
                if (dirNode.Id == nodeId)
                    return node;

                // Children are searched in order and the first hit wins, so with duplicate Ids the
                // earliest match in depth-first order is returned.
                foreach (NodeEntity child in dirNode.Children)
                {
                    var result = Find(child, nodeId);
                    if (result != null)
                        return result;
                }
            }
            else if (node.Type.ToUpper() == "VIEWER_MODEL")
            {
                var fileNode = node as FileNode;
                if (fileNode.Id == nodeId)
                    return node;
            }
            return null;
        }
    }
}
