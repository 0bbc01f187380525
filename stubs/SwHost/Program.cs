// Host example: does SOLIDWORKS's part for the add-in with the SOLIDWORKS stand-in, and no more. It
// registers the add-in as the COM registration would, creates it, connects it, opens the files named
// on its command line and prints what the add-in set up. It ends without DisconnectFromSW, which
// releases the host's objects as COM objects, and the stand-in's are not.
using PeltaRo;
using SolidWorks.Interop.sldworks;
using System;
using System.IO;

namespace SwHost
{
  public static class Program
  {
    public static void Main(string[] args)
    {
      SwAddin.RegisterFunction(typeof(SwAddin));
      var sw = new SldWorks();
      var addin = new SwAddin();
      addin.ConnectToSW(sw, 1);

      foreach (string path in args)
      {
        int errors = 0;
        if (sw.OpenDocSilent(Path.GetFullPath(path), 0, ref errors) == null)
          Console.WriteLine($"Could not open {path} (error {errors})");
      }

      Console.WriteLine($"Task pane: {sw.TaskPane.Title}");
      Console.WriteLine($"  icon: {sw.TaskPane.Icon}");
      Console.WriteLine($"  control: {sw.TaskPane.ControlProgId}");
      foreach (ModelDoc2 document in addin.OpenDocs.Keys)
        Console.WriteLine($"Tracked: {document.GetPathName()} ({addin.OpenDocs[document].GetType().Name})");
    }
  }
}
