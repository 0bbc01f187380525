/*
 * Holds a user record that Json.NET fills from snake_case JSON keys; both identifiers are 64-bit
 * longs.
 */
using Newtonsoft.Json;

namespace AlreLix.Model
{
  public class User
  {
    [JsonProperty("avatar_bg_colour")]
    public string AvatarBgColour { get; set; }

    [JsonProperty("company_id")]
    public long CompanyId { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("user_id")]
    public long UserId { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }
  }
}
