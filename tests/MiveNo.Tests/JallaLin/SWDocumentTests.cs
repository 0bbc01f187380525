/*
 * Tests of how SWDocument builds its dependency path list and how it rejects over-long names.
 */
using JallaLin.Model;
using System;
using System.IO;
using Xunit;

namespace MiveNo.Tests.JallaLin
{
  public class SWDocumentTests
  {
    [Fact]
    public void CollectPathsFromDependencies_KeepsRootAndNativeFilePathsOnce()
    {
      // A backslash path, so that the document takes it for a file path on every system.
      string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
      // Both names contain ^. Only the one that exists on disk survives collection, so the file's
      // presence decides for such names.
      string configured = folder + @"\bolt^M8.sldprt";
      string missingConfigured = @"C:\cad\bolt^M6.sldprt";
      Directory.CreateDirectory(folder);
      File.WriteAllText(configured, "part");
      var doc = new SWDocument();
      try
      {
        doc.RootName = @"C:\cad\frame.SLDASM";
        // Traced against the expected list: MainFile (set through RootName) comes first, the
        // duplicate plate path is kept once, bare names and the drawing, step, missing ^ and empty
        // entries are dropped, and sub.asm and the existing ^ file stay.
        doc.CollectPathsFromDependencies(doc.MainFile, new[]
        {
          "frame.SLDASM", @"C:\cad\plate.sldprt", @"C:\cad\plate.sldprt", "plate.sldprt",
          @"C:\cad\sub.asm", @"C:\cad\frame.slddrw", @"C:\cad\cover.step", configured, missingConfigured, ""
        });
      }
      finally
      {
        File.Delete(configured);
        Directory.Delete(folder);
      }

      Assert.Equal(new[] { @"C:\cad\frame.SLDASM", @"C:\cad\plate.sldprt", @"C:\cad\sub.asm", configured }, doc.PathsFromDependencies);
      Assert.False(doc.HasErrors);
    }

    [Fact]
    public void LongFileName_RecordsTheErrorAndDropsTheName()
    {
      // The folder and extension push this past MAX_NAME_LENGTH characters, so the setter rejects
      // it.
      string longPath = @"C:\cad\" + new string('a', SWDocument.MAX_NAME_LENGTH) + ".sldprt";
      var doc = new SWDocument();

      doc.IndividualPartFullName = longPath;

      Assert.True(doc.HasErrors);
      Assert.Equal("The requested entity has problematic name (longer than 1000 characters).", doc.ErrorMessage);
      Assert.Equal("", doc.IndividualPartFullName);
      // MainFile still returns the long path even though IndividualPartFullName was cleared.
      Assert.Equal(longPath, doc.MainFile);

      var assembly = new SWDocument();
      // During collection the long dependency is dropped and an error recorded, while the root
      // path is kept.
      assembly.CollectPathsFromDependencies(@"C:\cad\frame.sldasm", new[] { longPath });
      Assert.True(assembly.HasErrors);
      Assert.Equal(new[] { @"C:\cad\frame.sldasm" }, assembly.PathsFromDependencies);
    }
  }
}
