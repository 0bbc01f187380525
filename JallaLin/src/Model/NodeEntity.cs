using AlreLix.Model;

namespace JallaLin.Model
{
    /// <summary>
    /// A node of the workspace tree in the task pane, built from the service's TreeStructure: a
    /// folder (DirectoryNode) or a model (FileNode).
    /// </summary>
    public abstract class NodeEntity
    {
        protected NodeEntity(TreeStructure treeNode)
        {
            Id = treeNode.Id;
            Type = treeNode.Type;
            DisplayName = treeNode.Name;
        }

        public int Id { get; }

        /// <summary>
        /// "directory" or "viewer_model", as the service names it.
        /// </summary>
        public string Type { get; }

        public string DisplayName { get; }

        public int ProjectId { get; set; }

        public abstract NodeEntity Find(int nodeId);

        public abstract NodeEntity Find(NodeEntity node, int nodeId);
    }
}
