namespace PeltaRo
{
  using JallaLin;
  using JallaLin.Helpers;
  using JallaLin.Model;

  using Microsoft.Win32;

  using SolidWorks.Interop.sldworks;
  using SolidWorks.Interop.swconst;
  using SolidWorks.Interop.swpublished;

  using SolidWorksTools;

  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;

  /// <summary>
  ///   SolidWorks tools (Add-In) Wizard generated SOLIDWORKS add-in.
  /// </summary>
  [ComVisible(true)]
  [Guid("5D6AF90C-C612-4ED0-AF6F-6ECA573D0ECE")]
  [SwAddin(Description = "MiveNo Addin", Title = "MiveNo", LoadAtStartup = true)]
  public partial class SwAddin: ISwAddin
  {
    #region - Local Variables

    private const string AppTitle = "MiveNo";

    /// <summary>
    ///   Instance of the SolidWorks application.
    /// </summary>
    private ISldWorks iSwApp = null;

    /// <summary>
    ///   Instance of the command manager.
    /// </summary>
    private ICommandManager iCmdMgr = null;

    /// <summary>
    ///   Instance of the SOLIDWORKS task pane view.
    /// </summary>
    private TaskpaneView swTaskPane = null;

    /// <summary>
    ///   The ID number you get when connecting to SOLIDOWRKS.
    /// </summary>
    private int addinID = 0;

    /// <summary>
    ///   List of models that were set to read-only by the add-in.
    /// </summary>
    private readonly List<ModelDoc2> readOnlyModels = new List<ModelDoc2>();

    /// <summary>
    /// Collection of all open documents
    /// </summary>
    private Hashtable openDocs = new Hashtable();

    /// <summary>
    /// Object reference to the SldWorks Event class
    /// </summary>
    private SldWorks SwEventPtr = null;
    #endregion

    #region - Properties

    /// <summary>
    ///   SolidWorks application object.
    /// </summary>
    /// <value>
    ///   The sw application.
    /// </value>
    public ISldWorks SwApp
    {
      get
      {
        return iSwApp;
      }
    }

    /// <summary>
    ///   Command manager object.
    /// </summary>
    /// <value>
    ///   The command manager.
    /// </value>
    public ICommandManager CmdMgr
    {
      get
      {
        return iCmdMgr;
      }
    }

    /// <summary>
    /// Collection of open SolidWorks documents
    /// </summary>
    public Hashtable OpenDocs
    {
      get
      {
        return openDocs;
      }
    }

    #endregion

    #region - COM Registration

    /// <summary>
    ///   Registers the add-in with SOLIDWORKS.
    /// </summary>
    [ComRegisterFunction]
    public static void RegisterFunction(Type t)
    {
      SwAddinAttribute swAttr = null;
      Type type = typeof(SwAddin);
      foreach (Attribute attr in type.GetCustomAttributes(false))
      {
        if (attr is SwAddinAttribute)
        {
          swAttr = attr as SwAddinAttribute;
          break;
        }
      }

      try
      {
        RegistryKey hklm = Registry.LocalMachine;
        RegistryKey hkcu = Registry.CurrentUser;

        // The HKLM entry is what lists the add-in in SOLIDWORKS, and it needs write access to
        // HKLM. The HKCU AddInsStartup value below only controls loading at startup.
        string keyname = "SOFTWARE\\SolidWorks\\Addins\\{" + t.GUID.ToString() + "}";
        RegistryKey addinkey = hklm.CreateSubKey(keyname);
        addinkey.SetValue(null, 0);

        // swAttr stays null when the attribute is missing, and the NullReferenceException from
        // this line is what the first catch reports.
        addinkey.SetValue("Description", swAttr.Description);
        addinkey.SetValue("Title", swAttr.Title);

        string iconPath = "c:\\Program Files\\MiveNo Addin\\Images\\miveno_symbol_new.png";
        addinkey.SetValue("Icon Path", iconPath);
        addinkey.Close();

        keyname = "Software\\SolidWorks\\AddInsStartup\\{" + t.GUID.ToString() + "}";
        addinkey = hkcu.CreateSubKey(keyname);
        // Stored as a DWORD of 1 or 0 taken from LoadAtStartup.
        addinkey.SetValue(null, Convert.ToInt32(swAttr.LoadAtStartup), RegistryValueKind.DWord);
        addinkey.Close();
      }
      catch (NullReferenceException nl)
      {
        Console.WriteLine("There was a problem registering this dll: SWattr is null. \n\"" + nl.Message + "\"");
        MessageBox.Show("There was a problem registering this dll: SWattr is null.\n\"" + nl.Message + "\"");
      }
      catch (Exception e)
      {
        Console.WriteLine(e.Message);
        MessageBox.Show("There was a problem registering the function: \n\"" + e.Message + "\"");
      }
    }

    /// <summary>
    ///   Unregisters the add-in from SOLIDWORKS.
    /// </summary>
    [ComUnregisterFunction]
    public static void UnregisterFunction(Type t)
    {
      try
      {
        RegistryKey hklm = Registry.LocalMachine;
        RegistryKey hkcu = Registry.CurrentUser;

        string keyname = "SOFTWARE\\SolidWorks\\Addins\\{" + t.GUID.ToString() + "}";
        hklm.DeleteSubKey(keyname);

        keyname = "Software\\SolidWorks\\AddInsStartup\\{" + t.GUID.ToString() + "}";
        hkcu.DeleteSubKey(keyname);
      }
      catch (NullReferenceException nl)
      {
        Console.WriteLine("There was a problem unregistering this dll: " + nl.Message);
        MessageBox.Show("There was a problem unregistering this dll: \n\"" + nl.Message + "\"");
      }
      catch (Exception e)
      {
        Console.WriteLine("There was a problem unregistering this dll: " + e.Message);
        MessageBox.Show("There was a problem unregistering this dll: \n\"" + e.Message + "\"");
      }
    }

    #endregion

    #region - Constructor & Destructor

    /// <summary>
    ///   Constructor.
    /// </summary>
    public SwAddin()
    {
    }

    #endregion

    #region - Public Methods

    #region - Add-In Connection & Disconnection

    /// <summary>
    ///   Callback function called when the SOLIDWORKS application is trying to connect your add-in.
    /// </summary>
    /// <param name="ThisSW">
    ///   Pointer reference to the SOLIDWORKS application object.
    /// </param>
    /// <param name="cookie">
    ///   SOLIDWORKS add-in identifier; used when making callback function to the SOLIDWORKS application.
    /// </param>
    /// <returns>
    ///   True if successful, false otherwise.
    /// </returns>
    public bool ConnectToSW(object ThisSW, int cookie)
    {
      iSwApp = (ISldWorks)ThisSW;
      addinID = cookie;

      //Setup callbacks
      iSwApp.SetAddinCallbackInfo(0, this, addinID);

      //Setup the Command Manager
      iCmdMgr = iSwApp.GetCommandManager(cookie);

      //Setup the SldWorks Events
      SwEventPtr = (SldWorks)iSwApp;

      //Reset openDocs
      this.openDocs = new Hashtable();

      // List of DocumentEventHandler objects that will keep track of our document events
      // We will loop through these later and destroy
      AttachEventHandlers();

      this.UISetup();

      //Cleanup temp exploded AM directory if it still exists, left behind by a previous crash or user error
      string explodedDir = Path.Combine(Path.GetTempPath(), Utils.MiveNoTempFolder);
      // Failure to delete the leftover directory is ignored so that connecting still succeeds.
      if (Directory.Exists(explodedDir))
      {
        try
        {
          Directory.Delete(explodedDir, true);
        }
        catch (Exception)
        {
        }
      }

      return true;
    }

    /// <summary>
    ///   Callback function called when the SOLIDWORKS application is disconnecting your add-in.
    /// </summary>
    /// <returns>
    ///   True if OK; false otherwise.
    /// </returns>
    public bool DisconnectFromSW()
    {
      // Make sure we remove all our event handlers from our dll.
      // There are lots of references being passed around, make sure we clean up all our variables.
      DetachEventHandlers();

      //Release the handle to the Command Manager object
      Marshal.ReleaseComObject(iCmdMgr);
      iCmdMgr = null;

      //Release the handle to the SOLIDWORKS objects
      Marshal.ReleaseComObject(iSwApp);
      iSwApp = null;

      //The addin must be responsible for closing the task pane when it unloads
      swTaskPane.DeleteView();
      Marshal.ReleaseComObject(swTaskPane);
      swTaskPane = null;

      // Collecting twice with finalizers in between lets COM wrappers that were freed in the first
      // pass be released before SOLIDWORKS unloads the add-in.
      GC.Collect();
      GC.WaitForPendingFinalizers();
      GC.Collect();
      GC.WaitForPendingFinalizers();

      return true;
    }

    private void UISetup()
    {
      var assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      // The icon is resolved next to the add-in assembly, so the Images folder has to be deployed
      // beside the DLL.
      swTaskPane = iSwApp.CreateTaskpaneView2(assemblyLocation + "\\Images\\AddinIconNew.bmp", AppTitle);
      swTaskPane.AddControl(TaskpaneUserControlHost.ProgId, string.Empty);
      
      // These delegates are how the task pane code reaches SOLIDWORKS. They are assigned only once
      // the task pane exists.
      Utils.GetCurrentDocument = GetCurrentSWDocument;
      Utils.SaveActiveDrawingAsDWG = SaveActiveDrawingAsDWG;
      Utils.OpenInSW = Open;
      Utils.SetReadOnlyStateForActiveModel = SetReadOnlyStateForActiveModel;
      Utils.RestoreStateForModels = RestoreStateForModels;
      Utils.GetOtherDependenciesDoc = GetOtherDependenciesDoc;
    }

    public SWDocument GetCurrentSWDocument()
    {
      ModelDoc2 document = (ModelDoc2)SwApp?.ActiveDoc;
      if (document == null)
        return null;

      var doc = new SWDocument();
      try
      {
        // NeedsSave is true when the document has never been saved (empty path), when it has
        // unsaved changes and is not read-only, or when a feature is being edited in context. For
        // example, a saved, dirty, read-only part with nothing in edit gives false.
        doc.NeedsSave = !((!document.GetSaveFlag() || document.IsOpenedReadOnly()) && document.GetPathName() != "") || FeatureIsEditing(document);
        // Returns early so a document that still needs saving reports no type or dependencies.
        if (doc.NeedsSave)
          return doc;

        var deps = GetDependencies(document);

        if (document.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY)
        {
          doc.Type = DocumentType.Assembly;
          doc.RootName = document.GetPathName();
          doc.CollectPathsFromDependencies(document.GetPathName(), deps);
          // One path or fewer means only the root was collected, so the document is opened up to
          // see whether it references anything at all.
          if (doc.PathsFromDependencies.Count <= 1)
            doc.IsEmptyAssembly = IsEmptyAssembly(document);
        }
        else if (document.GetType() == (int)swDocumentTypes_e.swDocPART)
        {
          // A part that has dependencies is reported as an assembly, so its referenced files are
          // collected like an assembly's.
          if (deps.Length > 0)
          {
            doc.Type = DocumentType.Assembly;
            doc.RootName = document.GetPathName();
            doc.CollectPathsFromDependencies(document.GetPathName(), deps);
            if (doc.PathsFromDependencies.Count <= 1)
              doc.IsEmptyAssembly = IsEmptyAssembly(document);
          }
          else
          {
            doc.Type = DocumentType.Part;
            doc.IndividualPartFullName = document.GetPathName();
          }
        }
        else if (document.GetType() == (int)swDocumentTypes_e.swDocDRAWING)
        {
          doc.Type = DocumentType.Drawing;
          doc.IndividualPartFullName = document.GetPathName();
        }
        else
        {
          doc.Type = DocumentType.Unknown;
        }
      }
      catch (Exception e)
      {
        doc.SetErrorMessage(e.Message);
      }

      return doc;
    }

    private bool FeatureIsEditing(ModelDoc2 model)
    {
      foreach (Feature feature in model.FeatureManager.GetFeatures(false))
      {
        if (feature.GetEditStatus() == (int)swAsmFeatureEditStates_e.swAsmFeatureBeingEdited)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Tries the dependency query with the search flag on first. Only if that leaves missing files
    /// does it retry with the flag off, and it keeps the retry only when strictly fewer files are
    /// missing. For example, 3 missing then 1 missing returns the second list; on a tie the first
    /// list is kept.
    /// </summary>
    private string[] GetDependencies(ModelDoc2 document)
    {
      (ModelDoc2 document, bool searchflag) data = (document, searchflag: true);
      string[] dependencies = getDependencies(ref data);
      int numberOfMissingFiles = getMissingFileCount(dependencies);

      if (numberOfMissingFiles == 0)
      {
        return dependencies;
      }

      data.searchflag = false;

      string[] dependencies2 = getDependencies(ref data);
      int numberOfMissingFiles2 = getMissingFileCount(dependencies2);

      if (numberOfMissingFiles > numberOfMissingFiles2)
      {
        return dependencies2;
      }
      return dependencies;
    }

    /// <summary>
    /// Duplicate entries are counted once. Entries without a backslash are skipped, so only
    /// rooted-looking paths are checked on disk.
    /// </summary>
    private int getMissingFileCount(string[] dependencies)
    {
      int numMissingFiles = 0;
      foreach (string entry in dependencies.Distinct())
      {
        if (!entry.Contains(@"\"))
        {
          continue;
        }

        if (!File.Exists(entry))
        {
          numMissingFiles++;
        }
      }

      return numMissingFiles;
    }

    /// <summary>
    /// Returns true only when no feature has external file references and no configuration's root
    /// component has children; a part's configurations have no root component. A null document or
    /// any other document type gives false.
    /// </summary>
    private bool IsEmptyAssembly(IModelDoc2 document)
    {
      if (document == null)
        return false;

      if (document.GetType() != (int)swDocumentTypes_e.swDocASSEMBLY &&
          document.GetType() != (int)swDocumentTypes_e.swDocPART)
        return false;

      var nextFeature = (document.FirstFeature() as Feature);
      while (nextFeature != null)
      {
        int count = nextFeature.ListExternalFileReferencesCount();
        if (count > 0)
          return false; // it's an over complicated assembly

        nextFeature = (nextFeature.GetNextFeature() as Feature);
      }

      // Every configuration is checked, because a single configuration with children is enough to
      // return false.
      string[] configurationNames = document.GetConfigurationNames();
      foreach (var configurationName in configurationNames)
      {
        Configuration configuration = document.GetConfigurationByName(configurationName);
        Component rootComponent = configuration.GetRootComponent();
        int childrenCount = rootComponent?.IGetChildrenCount() ?? 0;
        if (childrenCount > 0)
          return false; // it's an over complicated assembly
      }

      return true;
    }

    private SWDocument GetOtherDependenciesDoc(string docFilePath)
    {
      // Get all dependencies of the specified document

      bool options = true;
      bool searchFromTopLevel = true;
      string[] dependencies = SwApp?.GetDocumentDependencies2(docFilePath, options, searchFromTopLevel, false) ?? new string[0];
      
      var doc = new SWDocument();
      doc.RootName = docFilePath;
      doc.CollectPathsFromDependencies(docFilePath, dependencies);

      // One path or fewer means the dependency query found nothing beyond the root, so the model
      // itself is inspected.
      if (doc.PathsFromDependencies.Count <= 1)
      {
        // Dependency check does not return external references info for AutoCAD drawings 
        // Find the missin external reference references using document specification
        // Open the model silent, set the Display state, save the external references, and then close the document
        ModelDoc2 modelDoc2 = SwApp?.GetOpenDocument(docFilePath) as ModelDoc2;
        // A document that is already open is inspected in place and left open. Only a document
        // opened here is closed again.
        if (modelDoc2 == null)
        {
          // Assembly windows are hidden while the file is opened and closed, and visibility is
          // switched back on afterwards, also when an exception is thrown in between.
          SwApp?.DocumentVisible(false, (int)swDocumentTypes_e.swDocASSEMBLY);
          try
          {
            var docSpec = (SwApp?.GetOpenDocSpec(docFilePath) as DocumentSpecification);
            docSpec.DocumentType = (int)swDocumentTypes_e.swDocASSEMBLY;
            docSpec.DisplayState = "Default_Display State-1";
            docSpec.Silent = true;
            docSpec.IgnoreHiddenComponents = true;
            modelDoc2 = SwApp?.OpenDoc7(docSpec) as ModelDoc2;

            // If the open fails, modelDoc2 is null and IsEmptyAssembly reports false.
            doc.IsEmptyAssembly = IsEmptyAssembly(modelDoc2);
          }
          finally
          {
            SwApp?.CloseDoc(docFilePath);
            SwApp?.DocumentVisible(true, (int)swDocumentTypes_e.swDocASSEMBLY);
          }
        }
        else
        {
          doc.IsEmptyAssembly = IsEmptyAssembly(modelDoc2);
        }
      }

      return doc;
    }

    /// <summary>
    /// Returns false when there is no active document or an exception is thrown. An active document
    /// that is not a drawing is not saved, yet true is still returned. The result of SaveAsSilent
    /// is not checked.
    /// </summary>
    private bool SaveActiveDrawingAsDWG(string newPath)
    {
      try
      {
        ModelDoc2 modelDoc = SwApp?.ActiveDoc as ModelDoc2;
        if (modelDoc == null)
          return false;

        if (modelDoc.GetType() == (int)swDocumentTypes_e.swDocDRAWING)
          modelDoc.SaveAsSilent(newPath, true);
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Native parts, assemblies and drawings open silently and are switched to read-only. Neutral
    /// formats go through LoadFile4. Any other extension is handed to the shell and always reports
    /// true. Every exception returns false.
    /// </summary>
    private bool Open(string path)
    {
      try
      {
        // Upper-casing makes the extension match case-insensitive, so ".sldprt" and ".SLDPRT" take
        // the same branch.
        var extension = Path.GetExtension(path).ToUpper();
        bool result = false;
        int error = 0;
        object model = null;
        switch (extension)
        {
          case ".SLDPRT":
          case ".PRT":
            model = SwApp.OpenDocSilent(path, (int)swDocumentTypes_e.swDocPART, ref error);

            // SetReadOnlyStateForActiveModel require for syncing data with Miveno Online server
            (model as ModelDoc2).SetReadOnlyState(true);

            result = model != null;
            break;
          case ".SLDASM":
          case ".ASM":
            model = SwApp.OpenDocSilent(path, (int)swDocumentTypes_e.swDocASSEMBLY, ref error);

            // SetReadOnlyStateForActiveModel require for syncing data with Miveno Online server
            (model as ModelDoc2).SetReadOnlyState(true);

            result = model != null;
            break;
          case ".SLDDRW":
          case ".DRW":
            model = SwApp.OpenDocSilent(path, (int)swDocumentTypes_e.swDocDRAWING, ref error);

            // SetReadOnlyStateForActiveModel require for syncing data with Miveno Online server
            (model as ModelDoc2).SetReadOnlyState(true);

            result = model != null;
            break;
          case ".DWG":
          case ".DXF":
          case ".STEP":
          case ".STP":
          case ".IGES":
          case ".IGS":
          case ".X_T":
          case ".JT":
            model = this.SwApp.LoadFile4(path, "r", null, ref error);
            result = model != null;
            break;
          default:
            // Success here means only that the shell was asked to open the file.
            Process.Start(path);
            result = true;
            break;
        }

        return result;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Records only the documents whose state this method changed, so RestoreStateForModels never
    /// unlocks a document that was already opened read-only.
    /// </summary>
    private void SetReadOnlyStateForActiveModel()
    {
      try
      {
        ModelDoc2 document = iSwApp.ActiveDoc as ModelDoc2;
        if (document == null)
          return;

        // An already read-only document is neither changed nor recorded, which keeps the list free
        // of documents this add-in did not lock.
        if (!document.IsOpenedReadOnly())
        {
          if (document.SetReadOnlyState(true))
            readOnlyModels.Add(document);
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Each tracked document is unlocked only while it is still a key in OpenDocs. Documents that
    /// have been closed are dropped without calling into them.
    /// </summary>
    private void RestoreStateForModels()
    {
      // Iterates over a copy because entries are removed from the list inside the loop.
      foreach (ModelDoc2 doc in readOnlyModels.ToArray())
      {
        try
        {
          if (OpenDocs.Contains(doc))
            doc.SetReadOnlyState(false);
        }
        catch (Exception)
        {
        }

        // Removed even when unlocking threw, so a failing document is not retried on the next
        // call.
        readOnlyModels.Remove(doc);
      }
    }

    #endregion

    #region - Event methods

    /// <summary>
    ///   Attach event handlers for the SOLIDWORKS application and each existing document.
    /// </summary>
    /// <returns>
    ///   True on success; false otherwise.
    /// </returns>
    public bool AttachEventHandlers()
    {
      AttachSwEvents();

      //Attach event handlers for certain events of any existing documents only
      AttachEventsToAllDocuments();

      return true;
    }

    /// <summary>
    /// Walks every open document on each file-open or file-new event. Untracked documents get a
    /// handler, and tracked ones only reconnect their model views.
    /// </summary>
    public void AttachEventsToAllDocuments()
    {
      //Attach event handlers to certain events of any existing documents
      ModelDoc2 modDoc = iSwApp.GetFirstDocument();
      while (modDoc != null)
      {
        if (!(openDocs.Contains(modDoc)))
        {
          AttachModelDocEventHandler(modDoc);
        }
        else
        {
          //Connect model view events, again to set the task pane for existing parts/assembly/drawings
          DocumentEventHandler docHandler = (DocumentEventHandler)openDocs[modDoc];
          if (docHandler != null)
          {
            docHandler.ConnectModelViews();
          }
        }

        modDoc = (ModelDoc2)modDoc.GetNext();
      }
    }

    /// <summary>
    ///   Attach event handlers to certain events of a model document.
    /// </summary>
    /// <param name="modDoc">
    ///   SOLIDWORKS model document.
    /// </param>
    /// <returns>
    ///   True on success; false otherwise.
    /// </returns>
    public bool AttachModelDocEventHandler(ModelDoc2 modDoc)
    {
      if (modDoc == null)
        return false;

      DocumentEventHandler docHandler = null;

      // A document already in openDocs keeps its existing handler and still returns true.
      if (!(openDocs.Contains(modDoc)))
      {
        switch (modDoc.GetType())
        {
          case (int)swDocumentTypes_e.swDocPART:
            {
              docHandler = new PartEventHandler(modDoc, this);
              break;
            }
          case (int)swDocumentTypes_e.swDocASSEMBLY:
            {
              docHandler = new AssemblyEventHandler(modDoc, this);

              break;
            }
          case (int)swDocumentTypes_e.swDocDRAWING:
            {
              docHandler = new DrawingEventHandler(modDoc, this);
              break;
            }
          default:
            {
              // Unsupported document types are not added to openDocs, so later walks try them
              // again.
              return false; //Unsupported document type
            }
        }

        // The document is added to openDocs only after its handler has attached successfully. If
        // attaching throws, the document is not tracked.
        docHandler.AttachEventHandlers();
        openDocs.Add(modDoc, docHandler);
      }

      return true;
    }

    /// <summary>
    ///   Detach event handlers from a model document.
    /// </summary>
    /// <param name="modDoc">
    ///   SOLIDWORKS model document.
    /// </param>
    /// <returns>
    ///   True on success; false otherwise.
    /// </returns>
    public bool DetachModelEventHandler(ModelDoc2 modDoc)
    {
      // Drops the document from openDocs only and detaches no events itself. An unknown document
      // leaves the table unchanged.
      openDocs.Remove(modDoc);

      return true;
    }

    /// <summary>
    ///   Detach event handlers from the SOLIDWORKS application and any open documents.
    /// </summary>
    /// <returns>
    ///   True on success; false otherwise.
    /// </returns>
    public bool DetachEventHandlers()
    {
      DetachSwEvents();

      //Close events on all currently open docs
      DocumentEventHandler docHandler;
      // Keys are copied first because each handler removes its own entry, and changing a Hashtable
      // while enumerating it throws.
      object[] keys = new object[openDocs.Count];

      //Remove all document event handlers        
      openDocs.Keys.CopyTo(keys, 0);
      foreach (ModelDoc2 key in keys)
      {
        docHandler = (DocumentEventHandler)openDocs[key];
        docHandler.DetachEventHandlers(); //This also removes the pair from the hash
      }

      return true;
    }

    /// <summary>
    ///   Method to handle document change event.
    /// </summary>
    /// <returns>Returns <c>0</c> to indicate that the event was successfully handled; returns an
    /// error code if the event was not successfully handled.</returns>
    public int OnDocChange()
    {
      return 0;
    }

    /// <summary>
    /// Method to handle opening of a document.
    /// </summary>
    /// <param name="docTitle">Title of document.</param>
    /// <param name="docPath">File path of document, including extension.</param>
    /// <returns>Returns <c>0</c> to indicate that the event was successfully handled; returns an
    /// error code if the event was not successfully handled.</returns>
    public int OnDocLoad(string docTitle, string docPath)
    {
      return 0;
    }

    int FileOpenPostNotify(string FileName)
    {
      AttachEventsToAllDocuments();

      return 0;
    }

    /// <summary>
    ///   Method to handle creation of a new document.
    /// </summary>
    /// <returns>Returns <c>0</c> to indicate that the event was successfully handled; returns an
    /// error code if the event was not successfully handled.</returns>
    public int OnFileNew(object newDoc, int docType, string templateName)
    {
      AttachEventsToAllDocuments();

      return 0;
    }

    /// <summary>
    /// Method to handle for a change to the model in the FeatureManager design tree.
    /// </summary>
    /// <returns>Returns <c>0</c> to indicate that the event was successfully handled; returns an
    /// error code if the event was not successfully handled.</returns>
    public int OnModelChange()
    {
      return 0;
    }

    static string[] getDependencies(ref (ModelDoc2 document, bool searchflag) s)
    {
      try
      {
        // A null document, a null result or a result that is not a string array all yield an empty
        // array, so callers can use Length and Distinct without null checks.
        return (s.document?.Extension.GetDependencies(true, s.searchflag, false, false, false) as string[]) ?? new string[0];
      }
      catch (InvalidCastException)
      {
        return new string[0];
      }
    }
    #endregion//Document methods

    #endregion
  }
}
