using Newtonsoft.Json;

namespace AlreLix.Model
{
  /// <summary>
  /// A node of a workspace's tree as the service sends it: a folder ("directory") with its
  /// children, or a model ("viewer_model") with its revisions.
  /// </summary>
  public class TreeStructure
  {
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("parent_id")]
    public long? parent_id { get; set; }

    [JsonProperty("user_id")]
    public long? UserId { get; set; }

    [JsonProperty("file_name")]
    public string FileName { get; set; }

    [JsonProperty("revisions")]
    public RevisionDetails_V2[] Revisions { get; set; }

    [JsonProperty("current_revision_id")]
    public long? CurrentRevisionId { get; set; }

    [JsonProperty("children")]
    public TreeStructure[] Children { get; set; }
  }
}
