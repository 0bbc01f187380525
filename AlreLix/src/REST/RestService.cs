using AlreLix.Log;
using AlreLix.Model;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;

namespace AlreLix.REST
{
  /// <summary>
  /// Client of the MiveNo online service and of its sign-in service. Their addresses are the
  /// settings ServiceUrl and AuthUrl under HKEY_CURRENT_USER\SOFTWARE\MiveNo; every call to the
  /// service sends the token of the last sign-in.
  /// </summary>
  public static class RestService
  {
    public static Logger myLogger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// The last warning the service gave on an upload; the task pane shows it once and clears it.
    /// </summary>
    public static string WarningMsg { get; set; }

    /// <summary>
    /// Raised with a file's path as its upload starts.
    /// </summary>
    public static event Action<string> FileStartUploading;

    private const string SettingsKey = @"HKEY_CURRENT_USER\SOFTWARE\MiveNo";
    /// <summary>
    /// Seconds between token requests when the sign-in service names none.
    /// </summary>
    private const int DefaultPollInterval = 5;
    private static readonly string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MiveNo");
    private static readonly string tokenFile = Path.Combine(dataFolder, "token");
    private static readonly string deviceCodeFile = Path.Combine(dataFolder, "device_code");
    private static readonly HttpClient client = new HttpClient();
    private static string token;
    private static string userCode;
    private static TreeStructure heldTree;
    private static int heldWorkspaceId;
    private static CancellationTokenSource uploadCancellation = new CancellationTokenSource();

    #region Sign-in

    /// <summary>
    /// Signs in with the OAuth device authorization grant. With resume false a new device code is
    /// asked for; with resume true the kept one is polled on, when there is one. Polls until the
    /// user has entered the user code on the sign-in page, the code is refused or expires, or the
    /// sign-in service can't be reached.
    /// </summary>
    public static LogInStatus LogInWithAuth0(bool resume, out ErrorMessage error)
    {
      error = null;
      try
      {
        string deviceCode = resume ? getDeviceCode() : null;
        int interval = DefaultPollInterval;
        if (string.IsNullOrEmpty(deviceCode))
        {
          userCode = null;
          using (HttpResponseMessage response = PostToSignIn("/oauth/device/code", new Dictionary<string, string>()))
          {
            JObject code = JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            deviceCode = (string)code["device_code"];
            interval = (int?)code["interval"] ?? DefaultPollInterval;
            Directory.CreateDirectory(dataFolder);
            System.IO.File.WriteAllText(deviceCodeFile, deviceCode);
            userCode = (string)code["user_code"];
          }
        }

        var form = new Dictionary<string, string>
        {
          { "grant_type", "urn:ietf:params:oauth:grant-type:device_code" },
          { "device_code", deviceCode }
        };
        while (true)
        {
          Thread.Sleep(interval * 1000);
          using (HttpResponseMessage response = PostToSignIn("/oauth/token", form))
          {
            string answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (response.IsSuccessStatusCode)
            {
              token = (string)JObject.Parse(answer)["access_token"];
              resetDeviceCode();
              return LogInStatus.LogIn;
            }
            error = JsonConvert.DeserializeObject<ErrorMessage>(answer);
            if (error.Error == "slow_down")
              interval += DefaultPollInterval;
            else if (error.Error != "authorization_pending")
              return LogInStatus.Unauthorized;
          }
        }
      }
      catch (Exception e) when (e is HttpRequestException || e is ConnectionException)
      {
        myLogger.Error(e.Message);
        error = new ErrorMessage { Error = "connection_problem", Description = e.Message };
        return LogInStatus.ConnectionProblem;
      }
    }

    /// <summary>
    /// The code the user types on the sign-in page; null until the sign-in service has given it.
    /// </summary>
    public static string getUserCode()
    {
      return userCode;
    }

    public static string getDeviceCode()
    {
      return System.IO.File.Exists(deviceCodeFile) ? System.IO.File.ReadAllText(deviceCodeFile) : null;
    }

    public static void resetDeviceCode()
    {
      if (System.IO.File.Exists(deviceCodeFile))
        System.IO.File.Delete(deviceCodeFile);
    }

    public static void SaveToken()
    {
      Directory.CreateDirectory(dataFolder);
      System.IO.File.WriteAllText(tokenFile, token);
    }

    /// <summary>
    /// Reads the saved token back; false when none was saved.
    /// </summary>
    public static bool RestoreToken()
    {
      token = System.IO.File.Exists(tokenFile) ? System.IO.File.ReadAllText(tokenFile) : null;
      return !string.IsNullOrEmpty(token);
    }

    public static void LogOut()
    {
      token = null;
      if (System.IO.File.Exists(tokenFile))
        System.IO.File.Delete(tokenFile);
    }

    private static HttpResponseMessage PostToSignIn(string path, Dictionary<string, string> form)
    {
      return client.PostAsync(Address("AuthUrl") + path, new FormUrlEncodedContent(form)).GetAwaiter().GetResult();
    }

    #endregion

    #region Workspaces and their trees

    public static Workspace[] GetAllWorkspaces()
    {
      return Get<Workspace[]>("/workspaces");
    }

    /// <summary>
    /// The workspace's tree: a root whose Children are the top level. With goToServer false the
    /// tree held from the last fetch is answered, with what getAllChildren has put into it since.
    /// </summary>
    public static TreeStructure getTree(int workspaceId, bool goToServer)
    {
      if (goToServer || heldTree == null || heldWorkspaceId != workspaceId)
      {
        heldTree = Get<TreeStructure>($"/workspaces/{workspaceId}/tree");
        heldWorkspaceId = workspaceId;
      }
      return heldTree;
    }

    /// <summary>
    /// A folder with its children ("directory") or a model with its revisions ("viewer_model"),
    /// also put in place of that node into the held tree.
    /// </summary>
    public static TreeStructure getAllChildren(int workspaceId, int nodeId, string type)
    {
      string kind = type.ToUpper() == nameof(GenericItem.TypeEnum.DIRECTORY) ? "directories" : "models";
      TreeStructure node = Get<TreeStructure>($"/workspaces/{workspaceId}/{kind}/{nodeId}");
      if (node != null && heldTree != null && heldWorkspaceId == workspaceId)
        PutIntoTree(heldTree, node);
      return node;
    }

    private static bool PutIntoTree(TreeStructure parent, TreeStructure node)
    {
      if (parent.Children == null)
        return false;
      for (int i = 0; i < parent.Children.Length; i++)
      {
        if (parent.Children[i].Id == node.Id && parent.Children[i].Type == node.Type)
        {
          parent.Children[i] = node;
          return true;
        }
        if (PutIntoTree(parent.Children[i], node))
          return true;
      }
      return false;
    }

    /// <summary>
    /// The folder, or null when the service has none with that id.
    /// </summary>
    public static TreeStructure getDirInfo(int workspaceId, int dirId)
    {
      return Get<TreeStructure>($"/workspaces/{workspaceId}/directories/{dirId}");
    }

    public static bool CheckIfExistsOnServer(int workspaceId, int modelId)
    {
      return Get<TreeStructure>($"/workspaces/{workspaceId}/models/{modelId}") != null;
    }

    #endregion

    #region Uploads and downloads

    /// <summary>
    /// Each file becomes a model of its own, inside the folder when directoryId is set.
    /// </summary>
    public static void UploadIndividualFiles(int workspaceId, string[] filePaths, ExternalFile extFile, long? directoryId)
    {
      foreach (string filePath in filePaths)
        Upload($"/workspaces/{workspaceId}/models", Path.GetFileName(filePath), new[] { filePath }, extFile == null ? null : new[] { extFile }, directoryId);
    }

    /// <summary>
    /// All the files become one model named by assemblyName, the root file's name.
    /// </summary>
    public static void UploadAssemblyFiles(string assemblyName, int workspaceId, string[] filePaths, List<ExternalFile> extFileList, long? directoryId)
    {
      Upload($"/workspaces/{workspaceId}/models", assemblyName, filePaths, extFileList, directoryId);
    }

    public static void UploadRevisionIndividualFile(int workspaceId, long assetId, string filePath, ExternalFile extFile)
    {
      Upload($"/workspaces/{workspaceId}/models/{assetId}/revisions", Path.GetFileName(filePath), new[] { filePath }, extFile == null ? null : new[] { extFile }, null);
    }

    public static void UploadAssemblyRevisionFiles(string assemblyName, int workspaceId, long assetId, string[] filePaths, List<ExternalFile> extFileList)
    {
      Upload($"/workspaces/{workspaceId}/models/{assetId}/revisions", assemblyName, filePaths, extFileList, null);
    }

    /// <summary>
    /// Sends the files' bytes, and their vault data when there is any, in one request. A cancelled
    /// upload ends quietly, as the task pane shows no message for it.
    /// </summary>
    private static void Upload(string path, string name, string[] filePaths, IEnumerable<ExternalFile> extFiles, long? directoryId)
    {
      CancellationToken cancel = uploadCancellation.Token;
      try
      {
        var files = new JArray();
        foreach (string filePath in filePaths)
        {
          cancel.ThrowIfCancellationRequested();
          FileStartUploading?.Invoke(filePath);
          files.Add(new JObject { ["file_name"] = Path.GetFileName(filePath), ["content"] = System.IO.File.ReadAllBytes(filePath) });
        }
        var body = new JObject
        {
          ["name"] = name,
          ["directory_id"] = directoryId,
          ["external_files"] = extFiles == null ? null : JArray.FromObject(extFiles),
          ["files"] = files
        };
        string answer = Send(HttpMethod.Post, path, body.ToString(Formatting.None), cancel);
        string warning = (string)JObject.Parse(answer)["warning"];
        if (!string.IsNullOrEmpty(warning))
          WarningMsg = warning;
      }
      catch (OperationCanceledException) when (cancel.IsCancellationRequested)
      {
        myLogger.End($"upload of {name} cancelled");
      }
    }

    public static void CancelUpload()
    {
      uploadCancellation.Cancel();
    }

    public static void ResetUplCancellationToken()
    {
      uploadCancellation = new CancellationTokenSource();
    }

    /// <summary>
    /// Where to fetch a revision; modelId is -1 when only the revision is known.
    /// </summary>
    public static DownloadInfo DownloadFile(int workspaceId, long revisionId, long modelId)
    {
      return Get<DownloadInfo>($"/workspaces/{workspaceId}/revisions/{revisionId}/download?model_id={modelId}");
    }

    #endregion

    /// <summary>
    /// The service's record of a document vault, found by its type and id or created.
    /// </summary>
    public static ExternalSource GetOrCreateSource(string type, string vaultId, string name, string rootFolder)
    {
      var source = new ExternalSource { Type = type, VaultId = vaultId, Name = name, RootFolder = rootFolder };
      return JsonConvert.DeserializeObject<ExternalSource>(Send(HttpMethod.Post, "/external_sources", JsonConvert.SerializeObject(source)));
    }

    /// <summary>
    /// Whether this add-in's version is the newest; null when the service can't answer.
    /// </summary>
    public static AppVersion GetNewVersion()
    {
      try
      {
        return Get<AppVersion>("/app_version?version=" + typeof(RestService).Assembly.GetName().Version);
      }
      catch (Exception e)
      {
        myLogger.Error(e.Message);
        return null;
      }
    }

    private static T Get<T>(string path)
    {
      string answer = Send(HttpMethod.Get, path);
      return answer == null ? default(T) : JsonConvert.DeserializeObject<T>(answer);
    }

    /// <summary>
    /// A 401 throws AuthorizationException and an unreachable service ConnectionException; a GET
    /// of something the service doesn't have answers null.
    /// </summary>
    private static string Send(HttpMethod method, string path, string json = null, CancellationToken cancel = default(CancellationToken))
    {
      var request = new HttpRequestMessage(method, Address("ServiceUrl") + path);
      request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
      if (json != null)
        request.Content = new StringContent(json, Encoding.UTF8, "application/json");
      HttpResponseMessage response;
      try
      {
        response = client.SendAsync(request, cancel).GetAwaiter().GetResult();
      }
      catch (HttpRequestException e)
      {
        myLogger.Error(e.Message);
        throw new ConnectionException(string.Empty);
      }
      using (response)
      {
        string answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        if (response.StatusCode == HttpStatusCode.Unauthorized)
          throw new AuthorizationException(string.Empty);
        if (response.StatusCode == HttpStatusCode.NotFound && method == HttpMethod.Get)
          return null;
        if (!response.IsSuccessStatusCode)
          throw new Exception(answer);
        return answer;
      }
    }

    /// <summary>
    /// The address kept in a setting, without a trailing slash.
    /// </summary>
    private static string Address(string setting)
    {
      string address = (string)Registry.GetValue(SettingsKey, setting, null);
      if (string.IsNullOrEmpty(address))
      {
        myLogger.Error($"{setting} is not set under {SettingsKey}");
        throw new ConnectionException(string.Empty);
      }
      return address.TrimEnd('/');
    }
  }
}
