/*
 * Models a workspace record; FromJson parses a JSON array into Workspace instances, and ToString
 * shows only the name.
 */
using Newtonsoft.Json;

namespace AlreLix.Model
{
  public class Workspace
  {
    [JsonProperty("color")] public string color { get; set; }
    /// <summary>
    /// Has no JsonProperty attribute, so Json.NET matches the key by the property name itself.
    /// </summary>
    public int created_by_user_id { get; set; }
    /// <summary>
    /// Timestamps stay strings here and are not parsed into dates.
    /// </summary>
    [JsonProperty("created_time")] public string created_time { get; set; }
    [JsonProperty("downloading_allowed")] public bool downloading_allowed { get; set; }
    [JsonProperty("id")] public int Id { get; set; }
    [JsonProperty("modified_time")] public string modified_time { get; set; }
    [JsonProperty("name")] public string Name { get; set; }
    [JsonProperty("project_id")] public int project_id { get; set; }
    [JsonProperty("uuid")] public string uuid { get; set; }

    public static Workspace[] FromJson(string json) => JsonConvert.DeserializeObject<Workspace[]>(json);
    public override string ToString()
    {
      // Yields null when Name was never set.
      return Name;
    }
  }
}
