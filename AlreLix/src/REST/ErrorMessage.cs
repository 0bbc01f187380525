using Newtonsoft.Json;

namespace AlreLix.REST
{
  /// <summary>
  /// Why a sign-in did not succeed, as the sign-in service words it (or a connection problem).
  /// </summary>
  public class ErrorMessage
  {
    [JsonProperty("error")]
    public string Error { get; set; }

    [JsonProperty("error_description")]
    public string Description { get; set; }
  }
}
