/*
 * Tests how GetVaultElement reads a path's vault data and how ToExternalFile maps it. The
 * constructor signs in through the shared service fixture, writes a part into a temp root, and
 * registers a single vault view rooted there. That view describes the part with two versions and
 * two history entries. Dispose clears the static view list and deletes the root.
 */
using AlreLix.Model;
using EdmLib;
using SydaZa;
using SydaZa.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using File = System.IO.File;

namespace MiveNo.Tests.SydaZa
{
  [Collection("service")]
  public class FileInfoTests : IDisposable
  {
    private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private readonly string partPath;
    /// <summary>
    /// The local time of the newest check-in. The tests compare FileDateTime with its UTC form.
    /// </summary>
    private readonly DateTime checkedIn = new DateTime(2026, 3, 1, 14, 30, 0);

    public FileInfoTests(ServiceFixture fixture)
    {
      fixture.EnsureSignedIn();
      Directory.CreateDirectory(root);
      partPath = Path.Combine(root, "bracket.sldprt");
      File.WriteAllText(partPath, "part");
      // Views is static, so it is cleared first to make this the only view any lookup can find.
      EdmVault5Class.Views.Clear();
      EdmVault5Class.Views.Add(new VaultView
      {
        Name = "Engineering",
        ID = "{0A1B}",
        RootFolderPath = root,
        Files =
        {
          new VaultFile
          {
            Path = partPath,
            ID = 5,
            FolderID = 3,
            CurrentRevision = "B",
            Versions = { { 1, new[] { "A" } }, { 2, new[] { "A", "B" } } },
            History =
            {
              new EdmHistoryItem { moDate = checkedIn.AddDays(-1), mbsUserName = "ben", mlVersion = 1 },
              new EdmHistoryItem { moDate = checkedIn, mbsUserName = "anna", mbsItemName = "bracket.sldprt", mlFolderID = 3, mlVersion = 2 }
            }
          }
        }
      });
    }

    public void Dispose()
    {
      EdmVault5Class.Views.Clear();
      Directory.Delete(root, true);
    }

    [Fact]
    public void GetVaultElement_VaultFile_VaultFileAndNewestHistoryData()
    {
      VaultElement element = partPath.GetVaultElement();

      Assert.False(element.HasErrors);
      Assert.Equal("Engineering", element.VaultName);
      Assert.Equal("{0A1B}", element.VaultID);
      Assert.Equal(root, element.VaultRootFolder);
      Assert.Equal(5, element.FileID);
      Assert.Equal(3, element.FolderID);
      Assert.Equal(new List<string> { "A", "B" }, element.Revisions);
      Assert.Equal("B", element.CurrentRevision);
      Assert.Equal("anna", element.UserName);
      Assert.Equal("bracket.sldprt", element.FileShortName);
      Assert.Equal(2, element.LocalVersion);
      // The local check-in time converted to UTC with microseconds, so at UTC+1 a 14:30 check-in
      // gives 13:30:00.000000.
      Assert.Equal(DateTime.SpecifyKind(checkedIn, DateTimeKind.Local).ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.ffffff"), element.FileDateTime);
    }

    [Fact]
    public void GetVaultElement_NoLocalCopy_MarkedWithItsError()
    {
      File.Delete(partPath);

      VaultElement element = partPath.GetVaultElement();

      Assert.True(element.HasErrors);
      Assert.Equal("A local copy of bracket.sldprt does not exist.", element.ErrorMsg);
      // Without a local copy an element is still returned, carrying the error and an empty
      // revision list.
      Assert.Empty(element.Revisions);
    }

    [Fact]
    public void GetVaultElement_PathInNoVaultOrNotInTheVault_Null()
    {
      string outside = Path.Combine(Path.GetTempPath(), "bracket.sldprt");

      // Null both for a path outside every vault root and for an unlisted file inside the root.
      Assert.Null(outside.GetVaultElement());
      Assert.Null(Path.Combine(root, "other.sldprt").GetVaultElement());
    }

    [Fact]
    public async Task ToExternalFile_FieldsAndTheSameSourceIdForTheSameVault()
    {
      VaultElement element = partPath.GetVaultElement();

      ExternalFile first = await element.ToExternalFile();
      ExternalFile second = await partPath.GetVaultElement().ToExternalFile();
      element.VaultID = "{FFFF}";
      ExternalFile otherVault = await element.ToExternalFile();

      Assert.Equal("bracket.sldprt", first.FileName);
      Assert.Equal(partPath, first.SourceFilePath);
      Assert.Equal(".sldprt", first.FileType);
      // The numeric ids come through as strings: folder 3, file 5 and version 2, along with
      // revision B.
      Assert.Equal("3", first.SourceFolderId);
      Assert.Equal("5", first.SourceFileId);
      Assert.Equal("2", first.SourceVersionId);
      Assert.Equal("B", first.SourceRevisionId);
      Assert.Equal("anna", first.UserName);
      Assert.Equal(element.FileDateTime, first.RevisionDateTime);
      Assert.NotNull(first.ExternalSourceId);
      Assert.Equal(first.ExternalSourceId, second.ExternalSourceId);
      // The same vault id gives the same ExternalSourceId even for separately built elements,
      // while changing VaultID changes it.
      Assert.NotEqual(first.ExternalSourceId, otherVault.ExternalSourceId);
    }
  }
}
