namespace PeltaRo
{
  using SolidWorks.Interop.sldworks;

  /// <summary>
  ///   Keeps track of one open document for the add-in: when the document closes, it leaves the
  ///   add-in's OpenDocs.
  /// </summary>
  public class DocumentEventHandler
  {
    protected ModelDoc2 document;
    protected SwAddin userAddin;

    public DocumentEventHandler(ModelDoc2 modDoc, SwAddin addin)
    {
      document = modDoc;
      userAddin = addin;
    }

    public virtual bool AttachEventHandlers()
    {
      return true;
    }

    /// <summary>
    ///   Detaches the document's events and removes it from the add-in's OpenDocs.
    /// </summary>
    public virtual bool DetachEventHandlers()
    {
      return userAddin.DetachModelEventHandler(document);
    }

    /// <summary>
    ///   The add-in handles no model view events, so there are none to connect.
    /// </summary>
    public bool ConnectModelViews()
    {
      return true;
    }

    protected int OnDestroy(int destroyType)
    {
      DetachEventHandlers();
      return 0;
    }
  }

  public class PartEventHandler : DocumentEventHandler
  {
    private readonly PartDoc doc;

    public PartEventHandler(ModelDoc2 modDoc, SwAddin addin) : base(modDoc, addin)
    {
      doc = (PartDoc)modDoc;
    }

    public override bool AttachEventHandlers()
    {
      doc.DestroyNotify2 += OnDestroy;
      return true;
    }

    public override bool DetachEventHandlers()
    {
      doc.DestroyNotify2 -= OnDestroy;
      return base.DetachEventHandlers();
    }
  }

  public class AssemblyEventHandler : DocumentEventHandler
  {
    private readonly AssemblyDoc doc;

    public AssemblyEventHandler(ModelDoc2 modDoc, SwAddin addin) : base(modDoc, addin)
    {
      doc = (AssemblyDoc)modDoc;
    }

    public override bool AttachEventHandlers()
    {
      doc.DestroyNotify2 += OnDestroy;
      return true;
    }

    public override bool DetachEventHandlers()
    {
      doc.DestroyNotify2 -= OnDestroy;
      return base.DetachEventHandlers();
    }
  }

  public class DrawingEventHandler : DocumentEventHandler
  {
    private readonly DrawingDoc doc;

    public DrawingEventHandler(ModelDoc2 modDoc, SwAddin addin) : base(modDoc, addin)
    {
      doc = (DrawingDoc)modDoc;
    }

    public override bool AttachEventHandlers()
    {
      doc.DestroyNotify2 += OnDestroy;
      return true;
    }

    public override bool DetachEventHandlers()
    {
      doc.DestroyNotify2 -= OnDestroy;
      return base.DetachEventHandlers();
    }
  }
}
