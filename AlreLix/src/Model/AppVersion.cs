using Newtonsoft.Json;

namespace AlreLix.Model
{
  /// <summary>
  /// The service's answer on the add-in's version: whether it is the newest, and where to get the
  /// newest.
  /// </summary>
  public class AppVersion
  {
    [JsonProperty("is_up_to_date")]
    public bool IsUpToDate { get; set; }

    [JsonProperty("download_link")]
    public string DownloadLink { get; set; }
  }
}
