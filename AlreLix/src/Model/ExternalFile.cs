using Newtonsoft.Json;

namespace AlreLix.Model
{
  /// <summary>
  /// Vault data of an uploaded file: where it lives in its document vault, and which version and
  /// revision it is there.
  /// </summary>
  public class ExternalFile
  {
    [JsonProperty("file_name")]
    public string FileName { get; set; }

    [JsonProperty("source_file_path")]
    public string SourceFilePath { get; set; }

    [JsonProperty("file_type")]
    public string FileType { get; set; }

    [JsonProperty("source_folder_id")]
    public string SourceFolderId { get; set; }

    [JsonProperty("source_file_id")]
    public string SourceFileId { get; set; }

    [JsonProperty("source_version_id")]
    public string SourceVersionId { get; set; }

    [JsonProperty("source_revision_id")]
    public string SourceRevisionId { get; set; }

    [JsonProperty("user_name")]
    public string UserName { get; set; }

    [JsonProperty("revision_date_time")]
    public string RevisionDateTime { get; set; }

    [JsonProperty("external_source_id")]
    public long? ExternalSourceId { get; set; }
  }
}
