/*
 * Deserializes a tree shaped like a service response and converts it into DirectoryNode and
 * FileNode objects. It then checks how the fields are mapped, the order of revisions, and the Find
 * and FindParent lookups.
 */
using AlreLix.Model;
using JallaLin.Helpers;
using JallaLin.Model;
using Newtonsoft.Json;
using System.Linq;
using Xunit;

namespace MiveNo.Tests.JallaLin
{
  public class TypeConverterTests
  {
    /// <summary>
    /// A tree as the service sends it: a folder holding a model and a subfolder, a model without a
    /// current revision id, and a node of a kind the task pane doesn't show.
    /// </summary>
    private const string Tree = @"{ ""id"": 0, ""type"": ""directory"", ""children"": [
      { ""id"": 10, ""type"": ""directory"", ""name"": ""Parts"", ""children"": [
        { ""id"": 12, ""type"": ""viewer_model"", ""name"": ""plate.sldprt"", ""user_id"": 7, ""current_revision_id"": 31,
          ""revisions"": [ { ""revision_id"": 30, ""version_number"": 1, ""file_type"": "".sldprt"" },
                           { ""revision_id"": 32, ""version_number"": 3, ""file_type"": "".sldprt"" },
                           { ""revision_id"": 31, ""version_number"": 2, ""file_type"": "".sldprt"" } ] },
        { ""id"": 11, ""type"": ""directory"", ""name"": ""Fasteners"", ""children"": [
          { ""id"": 13, ""type"": ""viewer_model"", ""name"": ""bolt.sldprt"", ""user_id"": 7, ""current_revision_id"": 50 } ] } ] },
      { ""id"": 14, ""type"": ""VIEWER_MODEL"", ""name"": ""frame.sldasm"", ""user_id"": 8,
        ""revisions"": [ { ""revision_id"": 40, ""version_number"": 1, ""file_type"": "".sldasm"" } ] },
      { ""id"": 15, ""type"": ""comment"", ""name"": ""note"" } ] }";

    [Fact]
    public void ConvertChildrenRecursively_FoldersAndModelsNestedWithRevisionsNewestFirst()
    {
      // The root itself is not returned, only its converted children. Parts and frame remain, the
      // comment node is skipped, and the upper-case VIEWER_MODEL type is still treated as a model.
      var nodes = JsonConvert.DeserializeObject<TreeStructure>(Tree).ConvertChildrenRecursively().ToList();

      Assert.Equal(2, nodes.Count);
      var parts = Assert.IsType<DirectoryNode>(nodes[0]);
      Assert.Equal("Parts", parts.DisplayName);
      Assert.Equal(10, parts.DirectoryId);
      var plate = Assert.IsType<FileNode>(parts.Children[0]);
      Assert.Equal(12, plate.AssetId);
      Assert.Equal(7, plate.UserId);
      // The JSON current_revision_id 31 is used as given, even though revision 32 has the higher
      // version.
      Assert.Equal(31, plate.CurrentRevision);
      // The revisions arrive as versions 1, 3, 2 and come out sorted newest first.
      Assert.Equal(new[] { 3, 2, 1 }, plate.RevisionsCollection.Select(r => r.VersionNumber));
      var bolt = Assert.IsType<FileNode>(Assert.IsType<DirectoryNode>(parts.Children[1]).Children.Single());
      Assert.Equal(50, bolt.CurrentRevision);
      // Bolt has no revisions array, so all three revision members stay null, while
      // CurrentRevision still comes from its JSON value 50.
      Assert.Null(bolt.Revisions);
      Assert.Null(bolt.RevisionsCollection);
      Assert.Null(bolt.RevisionsNum);
      var frame = Assert.IsType<FileNode>(nodes[1]);
      // Frame has no current_revision_id, so CurrentRevision comes from its revision list, which
      // here holds only revision 40.
      Assert.Equal(40, frame.CurrentRevision);
      Assert.Equal(1, frame.RevisionsNum);

      var empty = new FileNode(JsonConvert.DeserializeObject<TreeStructure>(@"{ ""id"": 16, ""type"": ""viewer_model"", ""user_id"": 7, ""revisions"": [] }"));
      Assert.Equal(0, empty.CurrentRevision);
      // An empty revisions array gives CurrentRevision 0 and a null RevisionsNum rather than 0.
      Assert.Null(empty.RevisionsNum);
    }

    [Fact]
    public void Find_SearchesTheWholeSubtree()
    {
      var nodes = JsonConvert.DeserializeObject<TreeStructure>(Tree).ConvertChildrenRecursively().ToList();
      var parts = (DirectoryNode)nodes[0];

      Assert.Equal("bolt.sldprt", parts.Find(13).DisplayName);
      Assert.Same(parts, parts.Find(10));
      // Find looks only at the node and its descendants. Id 14 belongs to a sibling, so the result
      // is null.
      Assert.Null(parts.Find(14));
      Assert.Same(nodes[1], nodes[1].Find(14));
      Assert.Null(nodes[1].Find(13));
      Assert.Same(parts, parts.FindParent(12));
      // FindParent returns the directory that directly holds the id: Parts for 12, Fasteners for
      // 13.
      Assert.Same(parts.Children[1], parts.FindParent(13));
    }
  }
}
