// Stand-in for the SOLIDWORKS application's interop types (a CAD system that can't be had here): a
// plain host with only the members PeltaRo.SwAddin and its event handlers call. It holds the
// documents it knows by path, typed by extension, with the state a host or a test gives them (path,
// dirty, read-only, dependencies, features, configurations and components). Opening a document
// makes it active and raises the open event, creating one raises the new-file event, and closing
// one raises that document's close event. The task pane records its control's ProgId: the control
// is WPF and isn't created here.
using SolidWorks.Interop.swconst;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolidWorks.Interop.sldworks
{
  public interface ISldWorks
  {
    object ActiveDoc { get; }
    void SetAddinCallbackInfo(int moduleHandle, object addin, int cookie);
    ICommandManager GetCommandManager(int cookie);
    TaskpaneView CreateTaskpaneView2(string bitmap, string toolTip);
    ModelDoc2 GetFirstDocument();
    ModelDoc2 GetOpenDocument(string path);
    string[] GetDocumentDependencies2(string document, bool traverse, bool search, bool addReadOnlyInfo);
    void DocumentVisible(bool visible, int type);
    DocumentSpecification GetOpenDocSpec(string path);
    ModelDoc2 OpenDoc7(DocumentSpecification specification);
    ModelDoc2 OpenDocSilent(string path, int type, ref int errors);
    ModelDoc2 LoadFile4(string path, string arguments, object importData, ref int errors);
    void CloseDoc(string path);
  }

  public class SldWorks : ISldWorks
  {
    /// <summary>
    /// The error a failed open gives: there is no file at the path.
    /// </summary>
    public const int FileNotFound = 2;

    private readonly Dictionary<string, ModelDoc2> documents = new Dictionary<string, ModelDoc2>(StringComparer.OrdinalIgnoreCase);
    internal readonly List<ModelDoc2> open = new List<ModelDoc2>();
    private ModelDoc2 active;

    public event Func<string, int> FileOpenPostNotify;
    public event Func<object, int, string, int> FileNewNotify2;
    public event Func<int> ActiveDocChangeNotify;
    public event Func<string, string, int> DocumentLoadNotify2;
    public event Func<int> ActiveModelDocChangeNotify;

    /// <summary>
    /// The task pane an add-in created.
    /// </summary>
    public TaskpaneView TaskPane { get; private set; }

    public object ActiveDoc => active;

    /// <summary>
    /// The document held for a path, open or not, to give it state before or after it is opened.
    /// </summary>
    public ModelDoc2 Document(string path)
    {
      if (!documents.TryGetValue(path, out ModelDoc2 document))
        documents[path] = document = Create(path, this);
      return document;
    }

    /// <summary>
    /// A new, never saved document of a kind, made active.
    /// </summary>
    public ModelDoc2 NewDocument(swDocumentTypes_e type)
    {
      ModelDoc2 document = Create(type == swDocumentTypes_e.swDocPART ? ".sldprt" : type == swDocumentTypes_e.swDocASSEMBLY ? ".sldasm" : ".slddrw", this);
      document.PathName = "";
      open.Add(document);
      Activate(document);
      FileNewNotify2?.Invoke(document, (int)type, "");
      return document;
    }

    public void SetAddinCallbackInfo(int moduleHandle, object addin, int cookie)
    {
    }

    public ICommandManager GetCommandManager(int cookie)
    {
      return new CommandManager();
    }

    public TaskpaneView CreateTaskpaneView2(string bitmap, string toolTip)
    {
      return TaskPane = new TaskpaneView { Icon = bitmap, Title = toolTip };
    }

    public ModelDoc2 GetFirstDocument()
    {
      return open.FirstOrDefault();
    }

    public ModelDoc2 GetOpenDocument(string path)
    {
      return open.FirstOrDefault(d => string.Equals(d.PathName, path, StringComparison.OrdinalIgnoreCase));
    }

    public string[] GetDocumentDependencies2(string document, bool traverse, bool search, bool addReadOnlyInfo)
    {
      return Document(document).GetDependencies(search);
    }

    /// <summary>
    /// There are no windows to show or hide.
    /// </summary>
    public void DocumentVisible(bool visible, int type)
    {
    }

    public DocumentSpecification GetOpenDocSpec(string path)
    {
      return new DocumentSpecification { FileName = path };
    }

    public ModelDoc2 OpenDoc7(DocumentSpecification specification)
    {
      int errors = 0;
      return OpenDocSilent(specification.FileName, specification.DocumentType, ref errors);
    }

    /// <summary>
    /// Opens the file as the kind its extension names; an open document is made active again.
    /// </summary>
    public ModelDoc2 OpenDocSilent(string path, int type, ref int errors)
    {
      if (!File.Exists(path))
      {
        errors = FileNotFound;
        return null;
      }
      ModelDoc2 document = Document(path);
      if (open.Contains(document))
      {
        Activate(document);
        return document;
      }
      open.Add(document);
      Activate(document);
      DocumentLoadNotify2?.Invoke(Path.GetFileName(path), path);
      FileOpenPostNotify?.Invoke(path);
      return document;
    }

    /// <summary>
    /// Imports a neutral file into a new, never saved part.
    /// </summary>
    public ModelDoc2 LoadFile4(string path, string arguments, object importData, ref int errors)
    {
      if (!File.Exists(path))
      {
        errors = FileNotFound;
        return null;
      }
      ModelDoc2 document = Create(".sldprt", this);
      document.PathName = "";
      open.Add(document);
      Activate(document);
      FileOpenPostNotify?.Invoke(path);
      return document;
    }

    public void CloseDoc(string path)
    {
      ModelDoc2 document = GetOpenDocument(path);
      if (document == null)
        return;
      open.Remove(document);
      if (active == document)
        Activate(open.LastOrDefault());
      document.Close();
    }

    private void Activate(ModelDoc2 document)
    {
      if (active == document)
        return;
      active = document;
      ActiveDocChangeNotify?.Invoke();
      ActiveModelDocChangeNotify?.Invoke();
    }

    private static ModelDoc2 Create(string path, SldWorks app)
    {
      ModelDoc2 document;
      switch (Path.GetExtension(path).ToUpper())
      {
        case ".SLDPRT":
        case ".PRT":
          document = new PartDoc();
          break;
        case ".SLDASM":
        case ".ASM":
          document = new AssemblyDoc();
          break;
        case ".SLDDRW":
        case ".DRW":
          document = new DrawingDoc();
          break;
        default:
          document = new ModelDoc2(0);
          break;
      }
      document.PathName = path;
      document.App = app;
      return document;
    }
  }

  public interface ICommandManager
  {
  }

  public class CommandManager : ICommandManager
  {
  }

  public class TaskpaneView
  {
    public string Icon { get; internal set; }
    public string Title { get; internal set; }
    public string ControlProgId { get; private set; }
    public bool Deleted { get; private set; }

    /// <summary>
    /// Records the control's ProgId; the control itself isn't created here.
    /// </summary>
    public object AddControl(string progId, string licenseKey)
    {
      ControlProgId = progId;
      return null;
    }

    public bool DeleteView()
    {
      return Deleted = true;
    }
  }

  public class DocumentSpecification
  {
    public string FileName { get; set; }
    public int DocumentType { get; set; }
    public string DisplayState { get; set; }
    public bool Silent { get; set; }
    public bool IgnoreHiddenComponents { get; set; }
  }

  public interface IModelDoc2
  {
    int GetType();
    Feature FirstFeature();
    string[] GetConfigurationNames();
    Configuration GetConfigurationByName(string name);
  }

  /// <summary>
  /// A document and the state a host or a test gives it.
  /// </summary>
  public class ModelDoc2 : IModelDoc2
  {
    private readonly int type;

    public ModelDoc2(int type)
    {
      this.type = type;
    }

    internal SldWorks App;

    /// <summary>
    /// Empty for a document that was never saved.
    /// </summary>
    public string PathName;
    public bool Dirty;
    public bool ReadOnly;
    /// <summary>
    /// The dependencies a search finds, and those stored in the document (null: the same).
    /// </summary>
    public string[] Dependencies = new string[0];
    public string[] StoredDependencies;
    public List<Feature> Features = new List<Feature>();
    public Dictionary<string, Configuration> Configurations = new Dictionary<string, Configuration> { { "Default", new Configuration() } };

    /// <summary>
    /// The close event of a part, assembly or drawing.
    /// </summary>
    public event Func<int, int> DestroyNotify2;

    public FeatureManager FeatureManager => new FeatureManager(this);

    public ModelDocExtension Extension => new ModelDocExtension(this);

    public new int GetType()
    {
      return type;
    }

    public string GetPathName()
    {
      return PathName;
    }

    public bool GetSaveFlag()
    {
      return Dirty;
    }

    public bool IsOpenedReadOnly()
    {
      return ReadOnly;
    }

    public bool SetReadOnlyState(bool readOnly)
    {
      ReadOnly = readOnly;
      return true;
    }

    /// <summary>
    /// Writes the document's file as it is at the new path; no format is converted.
    /// </summary>
    public bool SaveAsSilent(string path, bool saveAsCopy)
    {
      File.WriteAllBytes(path, File.Exists(PathName) ? File.ReadAllBytes(PathName) : new byte[0]);
      return true;
    }

    public Feature FirstFeature()
    {
      for (int i = 0; i + 1 < Features.Count; i++)
        Features[i].next = Features[i + 1];
      return Features.FirstOrDefault();
    }

    public string[] GetConfigurationNames()
    {
      return Configurations.Keys.ToArray();
    }

    public Configuration GetConfigurationByName(string name)
    {
      return Configurations[name];
    }

    /// <summary>
    /// The next open document.
    /// </summary>
    public object GetNext()
    {
      int index = App.open.IndexOf(this);
      return index >= 0 && index + 1 < App.open.Count ? App.open[index + 1] : null;
    }

    internal string[] GetDependencies(bool search)
    {
      return search ? Dependencies : StoredDependencies ?? Dependencies;
    }

    internal void Close()
    {
      DestroyNotify2?.Invoke(0);
    }
  }

  public class PartDoc : ModelDoc2
  {
    /// <summary>
    /// A part's configurations have no root component.
    /// </summary>
    public PartDoc() : base((int)swDocumentTypes_e.swDocPART)
    {
      Configurations["Default"].RootComponent = null;
    }
  }

  public class AssemblyDoc : ModelDoc2
  {
    public AssemblyDoc() : base((int)swDocumentTypes_e.swDocASSEMBLY)
    {
    }
  }

  public class DrawingDoc : ModelDoc2
  {
    public DrawingDoc() : base((int)swDocumentTypes_e.swDocDRAWING)
    {
    }
  }

  public class ModelDocExtension
  {
    private readonly ModelDoc2 document;

    internal ModelDocExtension(ModelDoc2 document)
    {
      this.document = document;
    }

    public object GetDependencies(bool traverse, bool search, bool addReadOnlyInfo, bool ignoreHidden, bool allComponents)
    {
      return document.GetDependencies(search);
    }
  }

  public class FeatureManager
  {
    private readonly ModelDoc2 document;

    internal FeatureManager(ModelDoc2 document)
    {
      this.document = document;
    }

    public object[] GetFeatures(bool topLevelOnly)
    {
      return document.Features.ToArray();
    }
  }

  public class Feature
  {
    public int EditStatus;
    public int ExternalFileReferences;
    internal Feature next;

    public int GetEditStatus()
    {
      return EditStatus;
    }

    public int ListExternalFileReferencesCount()
    {
      return ExternalFileReferences;
    }

    public object GetNextFeature()
    {
      return next;
    }
  }

  public class Configuration
  {
    public Component RootComponent = new Component();

    public Component GetRootComponent()
    {
      return RootComponent;
    }
  }

  public class Component
  {
    public List<Component> Children = new List<Component>();

    public int IGetChildrenCount()
    {
      return Children.Count;
    }
  }
}
