// Stand-in for the MiveNo online service and its sign-in service, which can't be had here: a small
// working replacement on 127.0.0.1 that answers every call AlreLix.REST.RestService makes. It holds
// in memory the workspaces and folders of its seed file, and the models, revisions, uploaded bytes
// and vault data that uploads bring. Its sign-in part is a plain stand-in of a device-code sign-in:
// a user code is approved by opening /auth/activate?user_code=<code>.
using AlreLix.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace MiveNoService
{
  public class ServiceStandIn
  {
    /// <summary>
    /// Vault data sent with each revision, by revision id.
    /// </summary>
    public readonly Dictionary<long, List<ExternalFile>> VaultData = new Dictionary<long, List<ExternalFile>>();

    private readonly HttpListener listener = new HttpListener();
    private readonly string baseAddress;
    private readonly string latestVersion;
    private readonly string updateLink;
    private readonly List<Workspace> workspaces = new List<Workspace>();
    private readonly Dictionary<int, TreeStructure> trees = new Dictionary<int, TreeStructure>();
    private readonly Dictionary<long, Dictionary<string, byte[]>> revisionFiles = new Dictionary<long, Dictionary<string, byte[]>>();
    private readonly Dictionary<string, byte[]> downloads = new Dictionary<string, byte[]>();
    private readonly List<ExternalSource> sources = new List<ExternalSource>();
    private readonly Dictionary<string, string> userCodes = new Dictionary<string, string>();
    private readonly HashSet<string> approvedDeviceCodes = new HashSet<string>();
    private readonly HashSet<string> tokens = new HashSet<string>();
    private int nextId;

    /// <summary>
    /// The seed is JSON: "workspaces" (each with "id", "name", "downloading_allowed" and "folders",
    /// a tree of folders with "id", "name" and "children"), "latest_version" and "update_link".
    /// </summary>
    public ServiceStandIn(int port, string seedJson)
    {
      baseAddress = $"http://127.0.0.1:{port}";
      listener.Prefixes.Add(baseAddress + "/");
      JObject seed = JObject.Parse(seedJson);
      latestVersion = (string)seed["latest_version"];
      updateLink = (string)seed["update_link"];
      foreach (JObject workspace in seed["workspaces"])
      {
        var info = workspace.ToObject<Workspace>();
        workspaces.Add(info);
        var root = new TreeStructure { Type = "directory", Children = new TreeStructure[0] };
        foreach (var folder in workspace["folders"]?.ToObject<TreeStructure[]>() ?? new TreeStructure[0])
          AddFolder(root, folder);
        trees[info.Id] = root;
      }
    }

    private void AddFolder(TreeStructure parent, TreeStructure folder)
    {
      var children = folder.Children ?? new TreeStructure[0];
      folder.Type = "directory";
      folder.parent_id = parent.Id;
      folder.Children = new TreeStructure[0];
      parent.Children = parent.Children.Concat(new[] { folder }).ToArray();
      nextId = Math.Max(nextId, folder.Id);
      foreach (var child in children)
        AddFolder(folder, child);
    }

    public void Start()
    {
      listener.Start();
      listener.BeginGetContext(OnRequest, null);
    }

    public void Stop()
    {
      listener.Close();
    }

    private void OnRequest(IAsyncResult result)
    {
      HttpListenerContext context;
      try
      {
        context = listener.EndGetContext(result);
        listener.BeginGetContext(OnRequest, null);
      }
      catch (Exception) when (!listener.IsListening)
      {
        return;
      }
      int status = 200;
      object answer;
      lock (this)
      {
        try
        {
          answer = Route(context.Request, context.Request.Url.AbsolutePath.Trim('/').Split('/'), ref status);
        }
        catch (Exception e)
        {
          status = 400;
          answer = new { error = e.Message };
        }
      }
      Write(context.Response, status, answer);
    }

    private static void Write(HttpListenerResponse response, int status, object answer)
    {
      byte[] bytes;
      if (answer is byte[] raw)
      {
        response.ContentType = "application/octet-stream";
        bytes = raw;
      }
      else if (answer is string page)
      {
        response.ContentType = "text/html";
        bytes = Encoding.UTF8.GetBytes(page);
      }
      else
      {
        response.ContentType = "application/json";
        bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
      }
      response.StatusCode = status;
      response.ContentLength64 = bytes.Length;
      response.OutputStream.Write(bytes, 0, bytes.Length);
      response.Close();
    }

    private object Route(HttpListenerRequest request, string[] part, ref int status)
    {
      string method = request.HttpMethod;
      if (part[0] == "auth")
        return SignIn(request, part[part.Length - 1], ref status);
      if (part[0] == "files" && part.Length == 2 && downloads.ContainsKey(part[1]))
        return downloads[part[1]];
      if (part[0] == "api")
      {
        string authorization = request.Headers["Authorization"] ?? "";
        if (!tokens.Contains(authorization.Replace("Bearer ", "")))
        {
          status = 401;
          return new { error = "unauthorized" };
        }
        if (method == "GET" && part.Length == 2 && part[1] == "workspaces")
          return workspaces;
        if (method == "GET" && part.Length == 2 && part[1] == "app_version")
          return new AppVersion { IsUpToDate = new Version(request.QueryString["version"]) >= new Version(latestVersion), DownloadLink = updateLink };
        if (method == "POST" && part.Length == 2 && part[1] == "external_sources")
          return FindOrCreateSource(JsonConvert.DeserializeObject<ExternalSource>(ReadBody(request)));
        if (part.Length >= 4 && part[1] == "workspaces" && trees.TryGetValue(int.Parse(part[2]), out TreeStructure root))
        {
          object found = Workspace(request, root, part, ref status);
          if (found != null)
            return found;
        }
      }
      status = 404;
      return new { error = "not found" };
    }

    private object Workspace(HttpListenerRequest request, TreeStructure root, string[] part, ref int status)
    {
      string method = request.HttpMethod;
      if (method == "GET" && part[3] == "tree")
        return root;
      if (method == "GET" && part.Length == 5 && part[3] == "directories")
        return Find(root, int.Parse(part[4]), "directory");
      if (method == "GET" && part.Length == 5 && part[3] == "models")
        return Find(root, int.Parse(part[4]), "viewer_model");
      if (method == "GET" && part.Length == 6 && part[3] == "revisions" && part[5] == "download")
        return Download(root, long.Parse(part[4]), long.Parse(request.QueryString["model_id"]));

      if (method == "POST" && part.Length == 4 && part[3] == "models")
      {
        JObject upload = JObject.Parse(ReadBody(request));
        long? directoryId = (long?)upload["directory_id"];
        TreeStructure folder = directoryId.HasValue ? Find(root, (int)directoryId.Value, "directory") : root;
        if (folder == null)
          return null;
        string name = (string)upload["name"];
        string warning = folder.Children.Any(c => c.Name == name) ? $"A model named {name} was already in this folder; another one was added." : null;
        var model = new TreeStructure
        {
          Id = ++nextId,
          Type = "viewer_model",
          Name = name,
          FileName = name,
          parent_id = folder.Id,
          UserId = 1,
          Revisions = new RevisionDetails_V2[0],
          Children = new TreeStructure[0]
        };
        folder.Children = folder.Children.Concat(new[] { model }).ToArray();
        AddRevision(model, upload);
        return new { viewer_model = model, warning };
      }
      if (method == "POST" && part.Length == 6 && part[3] == "models" && part[5] == "revisions")
      {
        TreeStructure model = Find(root, int.Parse(part[4]), "viewer_model");
        if (model == null)
          return null;
        AddRevision(model, JObject.Parse(ReadBody(request)));
        return new { viewer_model = model };
      }
      return null;
    }

    private void AddRevision(TreeStructure model, JObject upload)
    {
      string name = (string)upload["name"];
      var revision = new RevisionDetails_V2
      {
        RevisionId = ++nextId,
        VersionNumber = model.Revisions.Length + 1,
        FileType = Path.GetExtension(name),
        FileName = name,
        CreatedTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")
      };
      revisionFiles[revision.RevisionId] = upload["files"].ToDictionary(f => (string)f["file_name"], f => (byte[])f["content"]);
      VaultData[revision.RevisionId] = upload["external_files"]?.ToObject<List<ExternalFile>>();
      model.Revisions = model.Revisions.Concat(new[] { revision }).ToArray();
      model.CurrentRevisionId = revision.RevisionId;
    }

    /// <summary>
    /// A revision of one file is served as that file; one of several as a .zip of them, in which
    /// ParentFile is the root file the revision was named by.
    /// </summary>
    private object Download(TreeStructure root, long revisionId, long modelId)
    {
      TreeStructure model = modelId == -1 ? FindModelOf(root, revisionId) : Find(root, (int)modelId, "viewer_model");
      RevisionDetails_V2 revision = model?.Revisions.FirstOrDefault(r => r.RevisionId == revisionId);
      if (revision == null)
        return null;
      Dictionary<string, byte[]> files = revisionFiles[revisionId];
      string fileName;
      byte[] bytes;
      if (files.Count == 1)
      {
        fileName = files.Keys.First();
        bytes = files.Values.First();
      }
      else
      {
        fileName = Path.GetFileNameWithoutExtension(revision.FileName) + ".zip";
        using (var zipped = new MemoryStream())
        {
          using (var zip = new ZipArchive(zipped, ZipArchiveMode.Create))
          {
            foreach (var file in files)
            {
              using (Stream entry = zip.CreateEntry(file.Key).Open())
                entry.Write(file.Value, 0, file.Value.Length);
            }
          }
          bytes = zipped.ToArray();
        }
      }
      string key = Guid.NewGuid().ToString("N");
      downloads[key] = bytes;
      return new DownloadInfo { FileName = fileName, DownloadLink = $"{baseAddress}/files/{key}", ParentFile = revision.FileName };
    }

    private ExternalSource FindOrCreateSource(ExternalSource asked)
    {
      ExternalSource source = sources.FirstOrDefault(s => s.Type == asked.Type && s.VaultId == asked.VaultId);
      if (source == null)
      {
        asked.Id = sources.Count + 1;
        sources.Add(asked);
        source = asked;
      }
      return source;
    }

    private static TreeStructure Find(TreeStructure node, int id, string type)
    {
      if (node.Id == id && node.Type == type && node.parent_id != null)
        return node;
      foreach (var child in node.Children)
      {
        TreeStructure found = Find(child, id, type);
        if (found != null)
          return found;
      }
      return null;
    }

    private static TreeStructure FindModelOf(TreeStructure node, long revisionId)
    {
      if (node.Revisions != null && node.Revisions.Any(r => r.RevisionId == revisionId))
        return node;
      return node.Children.Select(c => FindModelOf(c, revisionId)).FirstOrDefault(m => m != null);
    }

    /// <summary>
    /// Device codes are issued on /auth/oauth/device/code, approved when /auth/activate is opened
    /// with their user code, and exchanged for a token on /auth/oauth/token.
    /// </summary>
    private object SignIn(HttpListenerRequest request, string endpoint, ref int status)
    {
      if (endpoint == "code")
      {
        string deviceCode = Guid.NewGuid().ToString("N");
        string userCode = new Random().Next(100000, 999999).ToString();
        userCodes[userCode] = deviceCode;
        // The answer announces expires_in and interval, but nothing here ends a code after 600
        // seconds or checks how often the token endpoint is polled; a standard device-code sign-in
        // stops accepting a code once it has expired.
        return new
        {
          device_code = deviceCode,
          user_code = userCode,
          verification_uri = $"{baseAddress}/auth/activate",
          expires_in = 600,
          interval = 1
        };
      }
      if (endpoint == "activate")
      {
        string userCode = request.QueryString["user_code"] ?? "";
        if (!userCodes.ContainsKey(userCode))
        {
          status = 404;
          return "<html><body>Unknown code.</body></html>";
        }
        approvedDeviceCodes.Add(userCodes[userCode]);
        userCodes.Remove(userCode);
        return "<html><body>Signed in. You can go back to SOLIDWORKS.</body></html>";
      }
      if (endpoint == "token")
      {
        // Only device_code is read from the form here: grant_type is neither required nor checked,
        // whereas a standard OAuth token endpoint refuses a request without it.
        string deviceCode = System.Web.HttpUtility.ParseQueryString(ReadBody(request))["device_code"];
        status = 400;
        if (approvedDeviceCodes.Remove(deviceCode))
        {
          status = 200;
          string token = Guid.NewGuid().ToString("N");
          tokens.Add(token);
          return new { access_token = token, token_type = "Bearer" };
        }
        if (userCodes.ContainsValue(deviceCode))
          return new { error = "authorization_pending" };
        return new { error = "expired_token", error_description = "The device code is unknown or used." };
      }
      status = 404;
      return new { error = "not found" };
    }

    private static string ReadBody(HttpListenerRequest request)
    {
      using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
        return reader.ReadToEnd();
    }
  }
}
