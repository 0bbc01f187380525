using Newtonsoft.Json;

namespace AlreLix.Model
{
  /// <summary>
  /// One revision of a model as the service sends it. It has a FileType and no Type, which is how
  /// the tree tells a revision from a folder or a model.
  /// </summary>
  public class Revision
  {
    [JsonProperty("revision_id")]
    public long RevisionId { get; set; }

    [JsonProperty("version_number")]
    public int VersionNumber { get; set; }

    [JsonProperty("file_type")]
    public string FileType { get; set; }

    [JsonProperty("file_name")]
    public string FileName { get; set; }

    [JsonProperty("created_time")]
    public string CreatedTime { get; set; }
  }
}
