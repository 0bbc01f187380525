/*
 * Connects SwAddin to a SldWorks object and drives it through documents opened from temp files.
 * The tests check what ConnectToSW sets up: the task pane, the static Utils delegates and one
 * event handler per tracked document in OpenDocs. They then call those delegates to check document
 * types, dependency lists, save and open behaviour, and read-only locking. Because the Utils
 * delegates are static, each ConnectToSW call replaces the ones set by an earlier test.
 */
using JallaLin;
using JallaLin.Helpers;
using JallaLin.Model;
using Microsoft.Win32;
using PeltaRo;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace MiveNo.Tests.PeltaRo
{
  /// <summary>
  /// SwAddin connected to the SOLIDWORKS stand-in, through the Utils delegates it sets.
  /// </summary>
  public class SwAddinTests : IDisposable
  {
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own SldWorks, add-in and
    /// temp folder.
    /// </summary>
    private readonly SldWorks sw = new SldWorks();
    private readonly SwAddin addin = new SwAddin();
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private readonly List<string> files = new List<string>();

    public SwAddinTests()
    {
      Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
      // Deletes the listed files, then removes the folder along with anything else written there,
      // such as the export from SaveActiveDrawingAsDWG.
      files.ForEach(File.Delete);
      Directory.Delete(folder, true);
    }

    /// <summary>
    /// A file in the test's folder. Its path has backslashes, as on Windows, so that the add-in
    /// takes it for a file path on every system.
    /// </summary>
    private string NewFile(string name)
    {
      string path = folder + @"\" + name;
      File.WriteAllText(path, name);
      files.Add(path);
      return path;
    }

    private ModelDoc2 Open(string name)
    {
      int errors = 0;
      // The opened document becomes the one Utils.GetCurrentDocument reports, which the later
      // tests rely on.
      return sw.OpenDocSilent(NewFile(name), 0, ref errors);
    }

    [Fact]
    public void RegisterFunction_WritesTheAddInKeys_UnregisterFunctionRemovesThem()
    {
      // Type.GUID formats without braces, so they are added to match the registry key names.
      string guid = "{" + typeof(SwAddin).GUID + "}";
      string addinKey = @"SOFTWARE\SolidWorks\Addins\" + guid;
      string startupKey = @"Software\SolidWorks\AddInsStartup\" + guid;

      SwAddin.RegisterFunction(typeof(SwAddin));
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(addinKey))
      {
        Assert.Equal(0, key.GetValue(null));
        Assert.Equal("MiveNo Addin", key.GetValue("Description"));
        Assert.Equal("MiveNo", key.GetValue("Title"));
      }
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(startupKey))
        Assert.Equal(1, key.GetValue(null));

      SwAddin.UnregisterFunction(typeof(SwAddin));
      // Unregistering removes both keys entirely, not just their values.
      Assert.Null(Registry.LocalMachine.OpenSubKey(addinKey));
      Assert.Null(Registry.CurrentUser.OpenSubKey(startupKey));
    }

    [Fact]
    public void ConnectToSW_TaskPaneUtilsCleanupAndDocumentsAlreadyOpen()
    {
      // A leftover subfolder under the add-in's temp folder, which ConnectToSW is expected to
      // delete.
      string leftover = Path.Combine(Path.GetTempPath(), Utils.MiveNoTempFolder);
      Directory.CreateDirectory(Path.Combine(leftover, "old"));
      // Opened before connecting, to show that ConnectToSW also picks up documents that are
      // already open.
      ModelDoc2 part = Open("a.sldprt");
      // The delegates are cleared first so that the NotNull checks below prove ConnectToSW
      // assigned them.
      Utils.GetCurrentDocument = null;
      Utils.SaveActiveDrawingAsDWG = null;
      Utils.OpenInSW = null;
      Utils.SetReadOnlyStateForActiveModel = null;
      Utils.RestoreStateForModels = null;
      Utils.GetOtherDependenciesDoc = null;

      Assert.True(addin.ConnectToSW(sw, 7));

      string addinFolder = Path.GetDirectoryName(typeof(SwAddin).Assembly.Location);
      // The icon path is built by appending a backslash path to the assembly folder, and the next
      // line confirms the image file exists.
      Assert.Equal(addinFolder + @"\Images\AddinIconNew.bmp", sw.TaskPane.Icon);
      Assert.True(File.Exists(Path.Combine(addinFolder, "Images", "AddinIconNew.bmp")));
      Assert.Equal("MiveNo", sw.TaskPane.Title);
      Assert.Equal(TaskpaneUserControlHost.ProgId, sw.TaskPane.ControlProgId);
      Assert.NotNull(Utils.GetCurrentDocument);
      Assert.NotNull(Utils.SaveActiveDrawingAsDWG);
      Assert.NotNull(Utils.OpenInSW);
      Assert.NotNull(Utils.SetReadOnlyStateForActiveModel);
      Assert.NotNull(Utils.RestoreStateForModels);
      Assert.NotNull(Utils.GetOtherDependenciesDoc);
      Assert.False(Directory.Exists(leftover));
      Assert.IsType<PartEventHandler>(addin.OpenDocs[part]);
    }

    [Fact]
    public void OpenNewAndClose_TrackPartsAssembliesAndDrawingsWhileOpen()
    {
      addin.ConnectToSW(sw, 1);

      ModelDoc2 part = Open("a.sldprt");
      ModelDoc2 assembly = Open("b.sldasm");
      ModelDoc2 drawing = Open("c.slddrw");
      Open("notes.txt");
      ModelDoc2 created = sw.NewDocument(swDocumentTypes_e.swDocASSEMBLY);

      // Four, not five: the text file gets no handler, while the assembly created by NewDocument
      // does.
      Assert.Equal(4, addin.OpenDocs.Count);
      Assert.IsType<PartEventHandler>(addin.OpenDocs[part]);
      Assert.IsType<AssemblyEventHandler>(addin.OpenDocs[assembly]);
      Assert.IsType<DrawingEventHandler>(addin.OpenDocs[drawing]);
      Assert.IsType<AssemblyEventHandler>(addin.OpenDocs[created]);

      sw.CloseDoc(part.GetPathName());
      sw.CloseDoc(drawing.GetPathName());
      // Closing a document removes its handler, leaving the assembly and the created assembly.
      Assert.Equal(2, addin.OpenDocs.Count);
      Assert.False(addin.OpenDocs.Contains(part));
      Assert.False(addin.OpenDocs.Contains(drawing));
    }

    [Fact]
    public void GetCurrentDocument_TypeAndPathsOfEachKind()
    {
      addin.ConnectToSW(sw, 1);
      // With no document open, the delegate returns null.
      Assert.Null(Utils.GetCurrentDocument());
      string plate = NewFile("plate.sldprt");

      ModelDoc2 drawing = Open("c.slddrw");
      SWDocument doc = Utils.GetCurrentDocument();
      Assert.Equal(DocumentType.Drawing, doc.Type);
      Assert.Equal(drawing.GetPathName(), doc.IndividualPartFullName);

      ModelDoc2 part = Open("a.sldprt");
      doc = Utils.GetCurrentDocument();
      Assert.Equal(DocumentType.Part, doc.Type);
      Assert.Equal(part.GetPathName(), doc.IndividualPartFullName);
      // A freshly opened part that is not dirty does not need saving.
      Assert.False(doc.NeedsSave);

      ModelDoc2 assembly = Open("b.sldasm");
      assembly.Dependencies = new[] { "plate.sldprt", plate };
      doc = Utils.GetCurrentDocument();
      Assert.Equal(DocumentType.Assembly, doc.Type);
      Assert.Equal(assembly.GetPathName(), doc.MainFile);
      // The bare name plate.sldprt is dropped and the full plate path kept, after the assembly's
      // own path.
      Assert.Equal(new[] { assembly.GetPathName(), plate }, doc.PathsFromDependencies);

      ModelDoc2 derived = Open("derived.sldprt");
      derived.Dependencies = new[] { plate };
      doc = Utils.GetCurrentDocument();
      Assert.Equal(DocumentType.Assembly, doc.Type);
      // A part with dependencies is reported as an Assembly, with its own path listed first.
      Assert.Equal(new[] { derived.GetPathName(), plate }, doc.PathsFromDependencies);
    }

    [Fact]
    public void GetCurrentDocument_NeedsSaveWhenNeverSavedDirtyOrAFeatureIsInEdit()
    {
      addin.ConnectToSW(sw, 1);

      sw.NewDocument(swDocumentTypes_e.swDocPART);
      // A new document that has never been saved needs saving.
      Assert.True(Utils.GetCurrentDocument().NeedsSave);

      ModelDoc2 part = Open("a.sldprt");
      part.Dirty = true;
      SWDocument doc = Utils.GetCurrentDocument();
      Assert.True(doc.NeedsSave);
      // Once the part needs saving, its Type is Unknown rather than Part.
      Assert.Equal(DocumentType.Unknown, doc.Type);
      part.ReadOnly = true;
      // Read-only clears NeedsSave despite the dirty flag, but a feature in edit sets it again.
      Assert.False(Utils.GetCurrentDocument().NeedsSave);
      part.Features.Add(new Feature { EditStatus = (int)swAsmFeatureEditStates_e.swAsmFeatureBeingEdited });
      Assert.True(Utils.GetCurrentDocument().NeedsSave);
    }

    [Fact]
    public void GetCurrentDocument_EmptyAssemblyOnlyWithoutReferencesOrComponents()
    {
      addin.ConnectToSW(sw, 1);

      ModelDoc2 assembly = Open("b.sldasm");
      Assert.True(Utils.GetCurrentDocument().IsEmptyAssembly);
      assembly.Configurations["Default"].RootComponent.Children.Add(new Component());
      Assert.False(Utils.GetCurrentDocument().IsEmptyAssembly);

      ModelDoc2 referencing = Open("c.sldasm");
      referencing.Features.Add(new Feature());
      // Only the feature with an external file reference counts, so this assembly is not empty.
      referencing.Features.Add(new Feature { ExternalFileReferences = 1 });
      Assert.False(Utils.GetCurrentDocument().IsEmptyAssembly);

      // A part's configuration has no root component.
      Open("d.sldprt").Dependencies = new[] { "plate.sldprt" };
      SWDocument part = Utils.GetCurrentDocument();
      Assert.False(part.HasErrors);
      // A part has no root component, so with dependencies it is still reported as empty, with no
      // error.
      Assert.True(part.IsEmptyAssembly);
    }

    [Fact]
    public void GetCurrentDocument_DependenciesWithoutSearchKeptOnlyWithFewerMissingFiles()
    {
      addin.ConnectToSW(sw, 1);
      string plate = NewFile("plate.sldprt");
      string gone = folder + @"\gone.sldprt";
      string lost = folder + @"\lost.sldprt";
      ModelDoc2 assembly = Open("b.sldasm");
      assembly.Dependencies = new[] { gone, lost };

      assembly.StoredDependencies = new[] { plate, gone };
      // Dependencies has two missing files (gone, lost), the stored list only one, so the stored
      // list is used.
      Assert.Equal(new[] { assembly.GetPathName(), plate, gone }, Utils.GetCurrentDocument().PathsFromDependencies);

      assembly.StoredDependencies = new[] { lost, plate, gone };
      // Now the stored list also has two missing files, which is not fewer, so Dependencies is
      // used.
      Assert.Equal(new[] { assembly.GetPathName(), gone, lost }, Utils.GetCurrentDocument().PathsFromDependencies);
    }

    [Fact]
    public void GetOtherDependenciesDoc_OpensSilentlyAndClosesAgainOrLeavesAnOpenFileOpen()
    {
      addin.ConnectToSW(sw, 1);
      string plate = NewFile("plate.sldprt");
      string assembly = NewFile("b.sldasm");
      // Dependencies are attached to a file that is not open yet, and apply when it is later
      // opened silently.
      sw.Document(assembly).Dependencies = new[] { plate };
      string lone = NewFile("lone.sldasm");

      Assert.Equal(new[] { assembly, plate }, Utils.GetOtherDependenciesDoc(assembly).PathsFromDependencies);
      Assert.True(Utils.GetOtherDependenciesDoc(lone).IsEmptyAssembly);
      Assert.Null(sw.GetOpenDocument(assembly));
      Assert.Null(sw.GetOpenDocument(lone));
      // The silent open is closed again and adds no handler to OpenDocs.
      Assert.Empty(addin.OpenDocs);

      ModelDoc2 open = Open("c.sldasm");
      open.Configurations["Default"].RootComponent.Children.Add(new Component());
      Assert.False(Utils.GetOtherDependenciesDoc(open.GetPathName()).IsEmptyAssembly);
      // A document that was already open stays open afterwards.
      Assert.Same(open, sw.GetOpenDocument(open.GetPathName()));
      Assert.True(Utils.GetOtherDependenciesDoc(Open("d.sldprt").GetPathName()).IsEmptyAssembly);
    }

    [Fact]
    public void SaveActiveDrawingAsDWG_WritesOnlyAnActiveDrawing()
    {
      addin.ConnectToSW(sw, 1);
      string export = Path.Combine(folder, "c.pdf");

      Assert.False(Utils.SaveActiveDrawingAsDWG(export));
      Open("a.sldprt");
      // With a part active the call returns true but writes nothing.
      Assert.True(Utils.SaveActiveDrawingAsDWG(export));
      Assert.False(File.Exists(export));
      Open("c.slddrw");
      Assert.True(Utils.SaveActiveDrawingAsDWG(export));
      // The export holds the drawing file's text, which NewFile set to its name.
      Assert.Equal("c.slddrw", File.ReadAllText(export));
    }

    [Fact]
    public void OpenInSW_NativeKindsReadOnly_NeutralKindsImported_MissingFileFails()
    {
      addin.ConnectToSW(sw, 1);
      string part = NewFile("a.SLDPRT");
      string drawing = NewFile("c.slddrw");

      // The upper-case extension is still treated as a native part, and native files open
      // read-only.
      Assert.True(Utils.OpenInSW(part));
      Assert.True(sw.GetOpenDocument(part).IsOpenedReadOnly());
      Assert.True(Utils.OpenInSW(drawing));
      Assert.True(sw.GetOpenDocument(drawing).IsOpenedReadOnly());
      Assert.True(Utils.OpenInSW(NewFile("cover.step")));
      // A step file is imported, and the active document is then a part.
      Assert.Equal((int)swDocumentTypes_e.swDocPART, ((ModelDoc2)sw.ActiveDoc).GetType());
      Assert.False(Utils.OpenInSW(folder + @"\gone.sldasm"));
    }

    [Fact]
    public void SetReadOnlyStateForActiveModel_RestoresOnlyWhatItLockedAndIsStillOpen()
    {
      addin.ConnectToSW(sw, 1);
      ModelDoc2 closed = Open("a.sldprt");
      Utils.SetReadOnlyStateForActiveModel();
      Assert.True(closed.IsOpenedReadOnly());
      ModelDoc2 readOnly = Open("b.sldasm");
      readOnly.ReadOnly = true;
      Utils.SetReadOnlyStateForActiveModel();
      ModelDoc2 locked = Open("c.slddrw");
      Utils.SetReadOnlyStateForActiveModel();
      sw.CloseDoc(closed.GetPathName());

      // Only the drawing locked by the call and still open is unlocked. The assembly was already
      // read-only before its lock, and the part was closed first.
      Utils.RestoreStateForModels();

      Assert.False(locked.IsOpenedReadOnly());
      Assert.True(readOnly.IsOpenedReadOnly());
      Assert.True(closed.IsOpenedReadOnly());
    }
  }
}
