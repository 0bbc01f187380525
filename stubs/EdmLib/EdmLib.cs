// Stand-in for EdmLib, the client API of SOLIDWORKS PDM (a document vault server and its client),
// which can't be had here. It holds only the types and members SydaZa.FileInfo calls. The vaults
// are held in memory in EdmVault5Class.Views, set up by a host or a test; a vault answers from
// them, and refuses (throws) a path outside every view or a file it doesn't hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace EdmLib
{
  public struct EdmViewInfo
  {
    public string mbsVaultName;
    public string mbsVaultID;
  }

  public struct EdmHistoryItem
  {
    public DateTime moDate;
    public string mbsUserName;
    public string mbsItemName;
    public int mlFolderID;
    public int mlVersion;
  }

  public enum EdmUtility
  {
    History = 17
  }

  public interface IEdmVault5
  {
  }

  public interface IEdmVault8 : IEdmVault5
  {
    string Name { get; }
    bool IsLoggedIn { get; }
    string RootFolderPath { get; }
    void LoginAuto(string vaultName, int parentWindow);
    string GetVaultNameFromPath(string path);
    void GetVaultViews(out Array views, bool loggedInOnly);
    IEdmFile12 GetFileFromPath(string path, out IEdmFolder5 folder);
    object CreateUtility(EdmUtility type);
  }

  public interface IEdmFolder5
  {
    int ID { get; }
  }

  public interface IEdmFile12
  {
    int ID { get; }
    string Name { get; }
    string CurrentRevision { get; }
    int GetLocalVersionNo(ref object folderId);
  }

  public interface IEdmEnumeratorVersion5
  {
    IEdmVersion5 GetVersion(int version);
  }

  public interface IEdmVersion5
  {
    IEdmPos5 GetFirstRevisionPosition();
    IEdmRevision5 GetNextRevision(IEdmPos5 position);
  }

  public interface IEdmPos5
  {
    bool IsNull { get; }
  }

  public interface IEdmRevision5
  {
    string Name { get; }
  }

  public interface IEdmHistory
  {
    void AddFile(int fileId);
    void GetHistory(ref Array items, int flags);
  }

  /// <summary>
  /// A vault view on this machine: the vault's name and id, its local root folder and its files.
  /// </summary>
  public class VaultView
  {
    public string Name;
    public string ID;
    public string RootFolderPath;
    public List<VaultFile> Files = new List<VaultFile>();
  }

  /// <summary>
  /// A file in a vault: its local path, ids, versions with the revisions each carries, and history.
  /// </summary>
  public class VaultFile : IEdmFile12, IEdmEnumeratorVersion5
  {
    public string Path;
    public int FolderID;
    public int ID { get; set; }
    public string CurrentRevision { get; set; }
    public Dictionary<int, string[]> Versions = new Dictionary<int, string[]>();
    public List<EdmHistoryItem> History = new List<EdmHistoryItem>();

    public string Name => System.IO.Path.GetFileName(Path);

    /// <summary>
    /// The newest version when the file has a local copy; -1 when it has none.
    /// </summary>
    public int GetLocalVersionNo(ref object folderId)
    {
      return File.Exists(Path) ? Versions.Keys.Max() : -1;
    }

    public IEdmVersion5 GetVersion(int version)
    {
      if (!Versions.ContainsKey(version))
        throw new COMException($"{Name} has no version {version}.");
      return new FileVersion(Versions[version]);
    }
  }

  public class EdmVault5Class : IEdmVault8
  {
    public static readonly List<VaultView> Views = new List<VaultView>();

    private VaultView vault;

    public string Name => vault?.Name;

    public bool IsLoggedIn => vault != null;

    public string RootFolderPath => vault.RootFolderPath;

    public void LoginAuto(string vaultName, int parentWindow)
    {
      vault = Views.FirstOrDefault(v => v.Name == vaultName) ?? throw new COMException($"There is no vault view named '{vaultName}'.");
    }

    public string GetVaultNameFromPath(string path)
    {
      VaultView view = Views.FirstOrDefault(v => path.StartsWith(v.RootFolderPath.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase));
      return view?.Name ?? throw new COMException($"{path} is in no vault view.");
    }

    public void GetVaultViews(out Array views, bool loggedInOnly)
    {
      views = Views.Select(v => new EdmViewInfo { mbsVaultName = v.Name, mbsVaultID = v.ID }).ToArray();
    }

    public IEdmFile12 GetFileFromPath(string path, out IEdmFolder5 folder)
    {
      VaultFile file = vault.Files.FirstOrDefault(f => string.Equals(f.Path, path, StringComparison.OrdinalIgnoreCase)) ?? throw new COMException($"{path} is not in the vault {vault.Name}.");
      folder = new Folder(file.FolderID);
      return file;
    }

    public object CreateUtility(EdmUtility type)
    {
      return new History(vault);
    }
  }

  internal class Folder : IEdmFolder5
  {
    public Folder(int id)
    {
      ID = id;
    }

    public int ID { get; }
  }

  internal class FileVersion : IEdmVersion5
  {
    private readonly string[] revisions;

    public FileVersion(string[] revisions)
    {
      this.revisions = revisions;
    }

    public IEdmPos5 GetFirstRevisionPosition()
    {
      return new Position { Count = revisions.Length };
    }

    /// <summary>
    /// Moves the position on to the next revision.
    /// </summary>
    public IEdmRevision5 GetNextRevision(IEdmPos5 position)
    {
      var at = (Position)position;
      return new Revision(revisions[at.Index++]);
    }
  }

  internal class Position : IEdmPos5
  {
    public int Index;
    public int Count;

    public bool IsNull => Index >= Count;
  }

  internal class Revision : IEdmRevision5
  {
    public Revision(string name)
    {
      Name = name;
    }

    public string Name { get; }
  }

  /// <summary>
  /// The history of the files added to it, newest entry first.
  /// </summary>
  internal class History : IEdmHistory
  {
    private readonly VaultView vault;
    private readonly List<VaultFile> files = new List<VaultFile>();

    public History(VaultView vault)
    {
      this.vault = vault;
    }

    public void AddFile(int fileId)
    {
      files.Add(vault.Files.First(f => f.ID == fileId));
    }

    public void GetHistory(ref Array items, int flags)
    {
      items = files.SelectMany(f => f.History).OrderByDescending(i => i.moDate).ToArray();
    }
  }
}
