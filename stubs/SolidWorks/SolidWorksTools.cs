// Stand-in for SOLIDWORKS's add-in tools and published interfaces (a CAD system that can't be had
// here): only what PeltaRo.SwAddin uses.
using System;

namespace SolidWorksTools
{
  [AttributeUsage(AttributeTargets.Class)]
  public class SwAddinAttribute : Attribute
  {
    public string Description { get; set; }
    public string Title { get; set; }
    public bool LoadAtStartup { get; set; }
  }
}

namespace SolidWorks.Interop.swpublished
{
  /// <summary>
  /// What SOLIDWORKS calls on an add-in it loads.
  /// </summary>
  public interface ISwAddin
  {
    bool ConnectToSW(object ThisSW, int Cookie);
    bool DisconnectFromSW();
  }
}

namespace SolidWorks.Interop.swconst
{
  public enum swDocumentTypes_e
  {
    swDocPART = 1,
    swDocASSEMBLY = 2,
    swDocDRAWING = 3
  }

  public enum swAsmFeatureEditStates_e
  {
    swAsmFeatureBeingEdited = 1
  }
}
