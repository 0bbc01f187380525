/*
 * Lazily converts a tree node's direct children into model nodes, matching Type
 * case-insensitively. Directories become DirectoryNode, viewer models become FileNode, and any
 * other type is skipped.
 */
using AlreLix.Model;
using JallaLin.Model;
using System.Collections.Generic;

namespace JallaLin.Helpers
{
    public static class TypeConverter
    {
        public static IEnumerable<NodeEntity> ConvertChildrenRecursively(this TreeStructure treeNode)
        {
            var childNodes = treeNode.Children;

            // A null child list produces an empty sequence.
            if (childNodes != null)
            {
                foreach (var node in childNodes)
                {
                    if (node.Type.ToUpper() == "DIRECTORY")
                        yield return new DirectoryNode(node);
                    else if (node.Type.ToUpper() == "VIEWER_MODEL") 
                        yield return new FileNode(node);
                }
            }
        }
    }
}
