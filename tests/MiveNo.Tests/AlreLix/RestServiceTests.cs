using AlreLix.Model;
using AlreLix.REST;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using File = System.IO.File;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Xunit;

namespace MiveNo.Tests.AlreLix
{
  /// <summary>
  /// xUnit runs the tests of one collection one after another, which these tests need: RestService
  /// state and the registry settings are shared, and one test points them at a closed port.
  /// </summary>
  [Collection("service")]
  public class RestServiceTests : IDisposable
  {
    private readonly ServiceFixture fixture;
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a fresh folder, which Dispose
    /// removes together with its files.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public RestServiceTests(ServiceFixture fixture)
    {
      this.fixture = fixture;
      Directory.CreateDirectory(folder);
      // An earlier test may have logged out, and calls to the service need a token.
      fixture.EnsureSignedIn();
      // If a test cancelled uploads and stopped before resetting the token, uploads in later tests
      // would quietly add nothing.
      RestService.ResetUplCancellationToken();
    }

    public void Dispose()
    {
      Directory.Delete(folder, true);
    }

    private string NewFile(string name, string text)
    {
      string path = Path.Combine(folder, name);
      File.WriteAllText(path, text);
      return path;
    }

    private static TreeStructure ModelNamed(TreeStructure node, string name)
    {
      if (node.Type == "viewer_model" && node.Name == name)
        return node;
      // The search is depth-first and keeps child order; a node whose Children is null ends its
      // branch with null.
      return node.Children?.Select(c => ModelNamed(c, name)).FirstOrDefault(m => m != null);
    }

    private static byte[] Fetch(DownloadInfo info)
    {
      using (var client = new WebClient())
        return client.DownloadData(info.DownloadLink);
    }

    [Fact]
    public void SignIn_ApprovedCode_TokenSavedRestoredAndForgottenOnLogOut()
    {
      Assert.Equal(LogInStatus.LogIn, fixture.SignIn());
      Assert.Null(RestService.getDeviceCode());
      RestService.SaveToken();
      RestService.LogOut();
      // After LogOut, calls fail with AuthorizationException and RestoreToken gives false, so the
      // token saved just before is gone as well.
      Assert.Throws<AuthorizationException>(() => RestService.GetAllWorkspaces());
      Assert.False(RestService.RestoreToken());

      fixture.EnsureSignedIn();
      Assert.True(RestService.RestoreToken());
      Assert.Equal(2, RestService.GetAllWorkspaces().Length);
    }

    [Fact]
    public void GetAllWorkspaces_ListsTheServiceWorkspaces()
    {
      Workspace[] workspaces = RestService.GetAllWorkspaces();

      Assert.Equal(new[] { "Demo", "Archive" }, workspaces.Select(w => w.Name));
      Assert.True(workspaces[0].downloading_allowed);
      Assert.False(workspaces[1].downloading_allowed);
    }

    [Fact]
    public void GetAllChildren_PutsFetchedNodesIntoTheHeldTree()
    {
      // With true the tree is fetched from the service. With false the tree held from an earlier
      // fetch comes back, which is why the model uploaded next is not in it yet.
      TreeStructure tree = RestService.getTree(ServiceFixture.WorkspaceId, true);
      Assert.Equal("Parts", tree.Children.Single(c => c.Id == ServiceFixture.FolderId).Name);
      string name = Guid.NewGuid() + ".sldprt";
      RestService.UploadIndividualFiles(ServiceFixture.WorkspaceId, new[] { NewFile(name, "part") }, null, ServiceFixture.SubfolderId);
      Assert.Null(ModelNamed(RestService.getTree(ServiceFixture.WorkspaceId, false), name));

      // Fetching the subfolder's children puts them into the held tree: the model found there is
      // the very object in subfolder.Children, as Assert.Same checks.
      TreeStructure subfolder = RestService.getAllChildren(ServiceFixture.WorkspaceId, ServiceFixture.SubfolderId, "DIRECTORY");
      TreeStructure model = ModelNamed(RestService.getTree(ServiceFixture.WorkspaceId, false), name);
      Assert.Equal(ServiceFixture.SubfolderId, model.parent_id);
      Assert.Same(model, subfolder.Children.Single());

      RestService.UploadRevisionIndividualFile(ServiceFixture.WorkspaceId, model.Id, NewFile(name, "part v2"), null);
      // Fetching the model refreshes it in the held tree: its revisions then number 1 and 2, and
      // the second one is current.
      RestService.getAllChildren(ServiceFixture.WorkspaceId, model.Id, "viewer_model");
      model = ModelNamed(RestService.getTree(ServiceFixture.WorkspaceId, false), name);
      Assert.Equal(new[] { 1, 2 }, model.Revisions.Select(r => r.VersionNumber));
      Assert.Equal(model.Revisions[1].RevisionId, model.CurrentRevisionId);
    }

    [Fact]
    public void UploadIndividualFiles_ModelWithVaultDataIsDownloadedBack()
    {
      string name = Guid.NewGuid() + ".sldprt";
      string path = NewFile(name, "part bytes");
      var started = new List<string>();
      Action<string> onStart = started.Add;
      // The handler is removed right after the upload, because the event is static and later
      // uploads would otherwise add to this list.
      RestService.FileStartUploading += onStart;
      RestService.UploadIndividualFiles(ServiceFixture.WorkspaceId, new[] { path }, new ExternalFile { SourceFileId = "42", ExternalSourceId = 7 }, null);
      RestService.FileStartUploading -= onStart;

      TreeStructure model = ModelNamed(RestService.getTree(ServiceFixture.WorkspaceId, true), name);
      long revisionId = model.CurrentRevisionId.Value;
      // A revision of one file comes back under that file's own name, with ParentFile set to the
      // same name and with the same bytes.
      DownloadInfo info = RestService.DownloadFile(ServiceFixture.WorkspaceId, revisionId, model.Id);
      Assert.Equal(new[] { path }, started);
      Assert.Equal(name, info.FileName);
      Assert.Equal(name, info.ParentFile);
      Assert.Equal(File.ReadAllBytes(path), Fetch(info));
      Assert.Equal("42", fixture.Service.VaultData[revisionId].Single().SourceFileId);
      Assert.Equal(7, fixture.Service.VaultData[revisionId].Single().ExternalSourceId);
    }

    [Fact]
    public void UploadAssemblyFiles_OneModelDownloadedAsZipWithItsRootFile()
    {
      string root = Guid.NewGuid() + ".sldasm";
      string[] paths = { NewFile(root, "assembly"), NewFile("a.sldprt", "part a"), NewFile("b.sldprt", "part b") };
      RestService.UploadAssemblyFiles(root, ServiceFixture.WorkspaceId, paths, null, ServiceFixture.FolderId);
      TreeStructure model = ModelNamed(RestService.getTree(ServiceFixture.WorkspaceId, true), root);
      // The second revision holds only the assembly and a.sldprt.
      RestService.UploadAssemblyRevisionFiles(root, ServiceFixture.WorkspaceId, model.Id, paths.Take(2).ToArray(), null);
      model = ModelNamed(RestService.getTree(ServiceFixture.WorkspaceId, true), root);

      DownloadInfo first = RestService.DownloadFile(ServiceFixture.WorkspaceId, model.Revisions[0].RevisionId, -1);
      DownloadInfo second = RestService.DownloadFile(ServiceFixture.WorkspaceId, model.Revisions[1].RevisionId, model.Id);
      Assert.Equal(".zip", Path.GetExtension(first.FileName));
      Assert.Equal(root, first.ParentFile);
      using (var zip = new ZipArchive(new MemoryStream(Fetch(first))))
        Assert.Equal(new[] { root, "a.sldprt", "b.sldprt" }, zip.Entries.Select(e => e.FullName));
      using (var zip = new ZipArchive(new MemoryStream(Fetch(second))))
        Assert.Equal(2, zip.Entries.Count);
    }

    [Fact]
    public void CancelUpload_StopsUploadsUntilTheTokenIsReset()
    {
      string name = Guid.NewGuid() + ".sldprt";
      string path = NewFile(name, "part");

      // After CancelUpload the upload returns without throwing and adds no model; once the token
      // is reset, the same file goes up.
      RestService.CancelUpload();
      RestService.UploadIndividualFiles(ServiceFixture.WorkspaceId, new[] { path }, null, null);
      Assert.Null(ModelNamed(RestService.getTree(ServiceFixture.WorkspaceId, true), name));

      RestService.ResetUplCancellationToken();
      RestService.UploadIndividualFiles(ServiceFixture.WorkspaceId, new[] { path }, null, null);
      Assert.NotNull(ModelNamed(RestService.getTree(ServiceFixture.WorkspaceId, true), name));
    }

    [Fact]
    public void UploadIndividualFiles_SameNameTwice_WarningKept()
    {
      string path = NewFile(Guid.NewGuid() + ".sldprt", "part");
      // WarningMsg is static, and an earlier test may have left text in it.
      RestService.WarningMsg = string.Empty;

      RestService.UploadIndividualFiles(ServiceFixture.WorkspaceId, new[] { path }, null, null);
      Assert.Equal(string.Empty, RestService.WarningMsg);
      RestService.UploadIndividualFiles(ServiceFixture.WorkspaceId, new[] { path }, null, null);
      Assert.Contains(Path.GetFileName(path), RestService.WarningMsg);
    }

    [Fact]
    public void MissingFolderAndModel_AnswerNullFalseOrRefuseTheUpload()
    {
      Assert.Null(RestService.getDirInfo(ServiceFixture.WorkspaceId, 999));
      Assert.NotNull(RestService.getDirInfo(ServiceFixture.WorkspaceId, ServiceFixture.FolderId));
      Assert.False(RestService.CheckIfExistsOnServer(ServiceFixture.WorkspaceId, 999));
      Assert.ThrowsAny<Exception>(() => RestService.UploadIndividualFiles(ServiceFixture.WorkspaceId, new[] { NewFile("x.sldprt", "x") }, null, 999));
    }

    [Fact]
    public void GetNewVersion_OlderAddIn_NotUpToDateWithLink()
    {
      AppVersion version = RestService.GetNewVersion();

      Assert.False(version.IsUpToDate);
      Assert.Equal("https://miveno.example.com/download", version.DownloadLink);
    }

    [Fact]
    public void UnreachableService_ConnectionErrors()
    {
      // Nothing is started on this free port, so every call aimed at it fails to connect.
      string closed = $"http://127.0.0.1:{ServiceFixture.FreePort()}";
      string authUrl = (string)Registry.GetValue(ServiceFixture.SettingsKey, "AuthUrl", null);
      Registry.SetValue(ServiceFixture.SettingsKey, "ServiceUrl", closed);
      Registry.SetValue(ServiceFixture.SettingsKey, "AuthUrl", closed);
      try
      {
        Assert.Throws<ConnectionException>(() => RestService.GetAllWorkspaces());
        Assert.Null(RestService.GetNewVersion());
        // Sign-in does not throw here; it reports ConnectionProblem and gives an error message.
        Assert.Equal(LogInStatus.ConnectionProblem, RestService.LogInWithAuth0(false, out ErrorMessage error));
        Assert.NotNull(error);
      }
      finally
      {
        Registry.SetValue(ServiceFixture.SettingsKey, "ServiceUrl", fixture.ServiceUrl);
        Registry.SetValue(ServiceFixture.SettingsKey, "AuthUrl", authUrl);
      }
    }
  }
}
