/*
 * Models a file entry of the node tree, copying its ids, name and revision list from a
 * TreeStructure. Revision data is exposed in derived forms for binding: a collection sorted newest
 * version first, a count, and a visibility flag. Each of these treats a missing or empty revision
 * list the same way. Find matches only the node's own Id.
 */
using AlreLix.Model;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace JallaLin.Model
{
    public class FileNode : NodeEntity
    {
        public FileNode(TreeStructure treeNode) : base(treeNode)
        {
            UserId = treeNode.UserId.Value;
            AssetId = treeNode.Id;
            FileName = treeNode.FileName;
            // An empty revision array from the source is not copied, so Revisions stays null in
            // that case.
            if (treeNode.Revisions != null && treeNode.Revisions.Length != 0)
                Revisions = treeNode.Revisions;
            RevisionsCollection = new ObservableCollection<RevisionDetails_V2>();
            // CurrentRevisionId is preferred. Otherwise the first revision is used, when there is
            // one.
            if (treeNode.CurrentRevisionId.HasValue)
                CurrentRevision = treeNode.CurrentRevisionId.Value;
            else if (Revisions != null)
                CurrentRevision = treeNode.Revisions.First().RevisionId;
        }

        public string FileName { get; set; }
        public bool IsConverted { get; set; }
        public long AssetId { get; set; }
        public long UserId { get; set; }
        public long VersionCount { get; set; }
        public long CurrentRevision { get; set; }
        public RevisionDetails_V2[] Revisions { get; set; }
        public ObservableCollection<RevisionDetails_V2> RevisionsCollection
        {
            get
            {
                // Builds a new collection on every read, ordered by VersionNumber descending; for
                // versions 1, 3, 2 it yields 3, 2, 1. With no revisions it returns null.
                if (Revisions != null && Revisions.Length != 0)
                    return new ObservableCollection<RevisionDetails_V2>(Revisions
                        .OrderByDescending(s => s.VersionNumber)
                        .ToArray());
                else
                    return null;
            }
            set
            {

            }
        }
        public int? RevisionsNum => Revisions != null && Revisions.Length != 0 ? Revisions.Length : (int?)null;
        /// <summary>
        /// The extension is compared upper-cased, so "a.pdf" and "a.PDF" both count as PDF.
        /// </summary>
        public bool IsPDF => Path.GetExtension(FileName).ToUpper() == ".PDF";
        public bool NotPDF => !IsPDF;
        public bool RevisionVisible
        {
            get => Revisions != null && Revisions.Length != 0;
            set
            {

            }
        }
        public override NodeEntity Find(int nodeId)
        {
            return Find(this, nodeId);
        }
        public override NodeEntity Find(NodeEntity node, int nodeId)
        {
            var fileNode = node as FileNode;
            if (fileNode.Id == nodeId)
                return node;
            else
                return null;
        }
    }

}
