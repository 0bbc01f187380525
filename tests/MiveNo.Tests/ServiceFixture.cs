/*
 * A shared fixture for the "service" collection. xUnit creates one ServiceFixture for every test
 * class in that collection. It starts ServiceStandIn on a free port with a canned JSON answer,
 * writes its service and auth URLs into the add-in's settings key, and logs out so no earlier
 * session is carried over. EnsureSignedIn then reuses a saved token, or else signs in through the
 * activation page and saves the token.
 */
using AlreLix.REST;
using Microsoft.Win32;
using MiveNoService;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiveNo.Tests
{
  /// <summary>
  /// Starts the service stand-in on a free port and points the add-in's settings at it.
  /// </summary>
  public class ServiceFixture : IDisposable
  {
    public const string SettingsKey = @"HKEY_CURRENT_USER\SOFTWARE\MiveNo";
    /// <summary>
    /// These ids match the workspace, folder and subfolder in the canned JSON below.
    /// </summary>
    public const int WorkspaceId = 1;
    public const int FolderId = 10;
    public const int SubfolderId = 11;

    public readonly ServiceStandIn Service;
    public readonly string ServiceUrl;

    public ServiceFixture()
    {
      int port = FreePort();
      Service = new ServiceStandIn(port, @"{ ""latest_version"": ""2.0.0.0"", ""update_link"": ""https://miveno.example.com/download"",
        ""workspaces"": [ { ""id"": 1, ""name"": ""Demo"", ""downloading_allowed"": true,
          ""folders"": [ { ""id"": 10, ""name"": ""Parts"", ""children"": [ { ""id"": 11, ""name"": ""Fasteners"" } ] } ] },
          { ""id"": 2, ""name"": ""Archive"" } ] }");
      Service.Start();
      ServiceUrl = $"http://127.0.0.1:{port}/api";
      Registry.SetValue(SettingsKey, "ServiceUrl", ServiceUrl);
      Registry.SetValue(SettingsKey, "AuthUrl", $"http://127.0.0.1:{port}/auth");
      RestService.LogOut();
    }

    public static int FreePort()
    {
      // Binding to port 0 lets the OS choose a free port. The listener is stopped so that the
      // service can bind that port.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    /// <summary>
    /// Signs in as a user would: waits for the user code and opens the activation page with it.
    /// </summary>
    public LogInStatus SignIn()
    {
      // The old code is remembered so that the loop waits for a fresh one rather than a code left
      // from an earlier sign-in.
      string previousCode = RestService.getUserCode();
      // Runs on a separate task because the sign-in waits for activation, which this thread must
      // perform.
      Task<LogInStatus> signIn = Task.Run(() => RestService.LogInWithAuth0(false, out ErrorMessage error));
      string userCode;
      // Polls every 50 ms with no time limit.
      while ((userCode = RestService.getUserCode()) == null || userCode == previousCode)
        Thread.Sleep(50);
      using (var browser = new WebClient())
        browser.DownloadString(ServiceUrl.Replace("/api", "/auth/activate?user_code=") + userCode);
      // Blocks until the sign-in task finishes after activation.
      return signIn.Result;
    }

    public void EnsureSignedIn()
    {
      // Saving the token after a sign-in lets later fixtures and test constructors restore it
      // instead of signing in again.
      if (!RestService.RestoreToken())
      {
        SignIn();
        RestService.SaveToken();
      }
    }

    public void Dispose()
    {
      Service.Stop();
    }
  }

  [CollectionDefinition("service")]
  public class ServiceCollection : ICollectionFixture<ServiceFixture>
  {
  }
}
