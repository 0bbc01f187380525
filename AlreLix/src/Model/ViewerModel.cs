/*
 * Maps one viewer model's JSON record onto typed properties, and FromJson parses a single record.
 * ViewerModelList holds just one such record under the viewer_model key.
 */
using Newtonsoft.Json;

namespace AlreLix.Model
{
  public class ViewerModel
  {
    [JsonProperty("created_by_user_id")]
    public int UserId { get; set; }

    [JsonProperty("current_revision_id")]
    public int RevisionId { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("file_name")]
    public string FileName { get; set; }

    [JsonProperty("id")]
    public int ViewModelId { get; set; }

    [JsonProperty("linked")]
    public bool Linked { get; set; }

    [JsonProperty("modified_date")]
    public System.DateTimeOffset ModifiedDate { get; set; }

    [JsonProperty("created_time")]
    public System.DateTimeOffset Createdtime { get; set; }

    /// <summary>
    /// Typed as object, so Json.NET keeps whatever the key holds, such as null, a number or a
    /// nested JToken.
    /// </summary>
    [JsonProperty("parent_id")]
    public object ParentId { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }
    /// <summary>
    /// Json.NET ignores keys without a matching property by default, and returns null for the JSON
    /// text "null".
    /// </summary>
    public static ViewerModel FromJson(string json) => JsonConvert.DeserializeObject<ViewerModel>(json);
  }

  public class ViewerModelList
  {
    [JsonProperty("viewer_model")]
    public ViewerModel viewerModel { get; set; } 
  }

}
