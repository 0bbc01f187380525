namespace PeltaRo
{
  using SolidWorks.Interop.sldworks;

  /// <summary>
  ///   The SOLIDWORKS application events the add-in handles.
  /// </summary>
  public partial class SwAddin
  {
    #region - Event methods

    /// <summary>
    ///   Attach the add-in's handlers to the SOLIDWORKS application events.
    /// </summary>
    private void AttachSwEvents()
    {
      SwEventPtr.FileOpenPostNotify += FileOpenPostNotify;
      SwEventPtr.FileNewNotify2 += OnFileNew;
      SwEventPtr.ActiveDocChangeNotify += OnDocChange;
      SwEventPtr.DocumentLoadNotify2 += OnDocLoad;
      SwEventPtr.ActiveModelDocChangeNotify += OnModelChange;
    }

    /// <summary>
    ///   Detach the add-in's handlers from the SOLIDWORKS application events.
    /// </summary>
    private void DetachSwEvents()
    {
      SwEventPtr.FileOpenPostNotify -= FileOpenPostNotify;
      SwEventPtr.FileNewNotify2 -= OnFileNew;
      SwEventPtr.ActiveDocChangeNotify -= OnDocChange;
      SwEventPtr.DocumentLoadNotify2 -= OnDocLoad;
      SwEventPtr.ActiveModelDocChangeNotify -= OnModelChange;
    }

    #endregion
  }
}
