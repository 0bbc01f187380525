using Newtonsoft.Json;

namespace AlreLix.Model
{
  /// <summary>
  /// A document vault the service knows files from; sent to find or create it, and answered with
  /// its Id.
  /// </summary>
  public class ExternalSource
  {
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("vault_id")]
    public string VaultId { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("root_folder")]
    public string RootFolder { get; set; }
  }
}
