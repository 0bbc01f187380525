/*
 * Holds the vault, file, version and history data gathered for one vault file, together with an
 * error flag, and converts it into an ExternalFile for the REST layer. ToExternalFile copies the
 * fields across and awaits the external source ID. GetExternalsourceId obtains that ID from
 * RestService using the vault ID, name and root folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AlreLix.Model;
using AlreLix.REST;

namespace SydaZa.Model
{
  public class VaultElement
  {
    public string VaultName { get; set; }
    public string VaultID { get; set; }
    public string VaultRootFolder { get; set; }
    public string CurrentRevision { get; set; }
    public int LocalVersion { get; set; }
    public int LocalVersion2 { get; set; }
    public bool LocalVersion2Obsolete { get; set; }
    public int FolderID { get; set; }
    public int FileID { get; set; }
    public string FileShortName { get; set; }
    public string FileFullName { get; set; }
    public string UserName { get; set; }
    public string FileDateTime { get; set; }

    /// <summary>
    /// Starts as an empty list, so Count can be read without a null check.
    /// </summary>
    public List<string> Revisions { get; set; } = new List<string>();

    /// <summary>
    /// Set only through SetErrorMsg.
    /// </summary>
    public bool HasErrors { get; private set; } = false;
    public string ErrorMsg { get; private set; } = "";

    /// <summary>
    /// Runs the REST get-or-create call on a task started by Task.Factory.StartNew, passing the
    /// SOLIDWORKS_PDM source type name.
    /// </summary>
    public Task<long?> GetExternalsourceId()
    {
      return Task.Factory.StartNew(() =>
      {
        var source = RestService.GetOrCreateSource(SourceType.SOLIDWORKS_PDM.ToString(),VaultID,VaultName,VaultRootFolder);
        return source.Id;
      });
    }

    /// <summary>
    /// Each call overwrites the previous message, and the flag is never reset.
    /// </summary>
    public void SetErrorMsg(string msg)
    {
      HasErrors = true;
      ErrorMsg = msg;
    }
    public async Task<ExternalFile> ToExternalFile()
    {
      var extFile = new ExternalFile();
      extFile.FileName = Path.GetFileName(FileFullName);
      extFile.SourceFilePath = FileFullName;
      // Path.GetExtension keeps the leading dot, so a file named part.sldprt gives .sldprt.
      extFile.FileType = Path.GetExtension(FileFullName);
      extFile.SourceFolderId = FolderID.ToString();
      extFile.SourceFileId = FileID.ToString();
      extFile.SourceVersionId = LocalVersion.ToString();
      extFile.SourceRevisionId = CurrentRevision;
      extFile.UserName = UserName;
      extFile.RevisionDateTime = FileDateTime;
      // The source ID is awaited last, after all local fields have been copied.
      extFile.ExternalSourceId = await GetExternalsourceId();
      return extFile;
    }

  }
}
