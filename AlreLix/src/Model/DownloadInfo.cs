using Newtonsoft.Json;

namespace AlreLix.Model
{
  /// <summary>
  /// Where to fetch a revision: a .zip when it holds several files, in which ParentFile is the one
  /// to open.
  /// </summary>
  public class DownloadInfo
  {
    [JsonProperty("file_name")]
    public string FileName { get; set; }

    [JsonProperty("download_link")]
    public string DownloadLink { get; set; }

    [JsonProperty("parent_file")]
    public string ParentFile { get; set; }
  }
}
