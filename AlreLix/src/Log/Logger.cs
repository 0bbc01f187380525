using System;
using System.IO;

namespace AlreLix.Log
{
  /// <summary>
  /// Appends one line per call, with the time, the kind of entry, the type's name and the text, to
  /// MiveNo.log in the temp folder.
  /// </summary>
  public class Logger
  {
    private static readonly object fileLock = new object();
    private static readonly string logPath = Path.Combine(Path.GetTempPath(), "MiveNo.log");
    private readonly string name;

    internal Logger(string name)
    {
      this.name = name;
    }

    public void Start(string message)
    {
      Write("START", message);
    }

    public void End(string message)
    {
      Write("END", message);
    }

    public void End()
    {
      End("");
    }

    public void Error(string message)
    {
      Write("ERROR", message);
    }

    private void Write(string kind, string message)
    {
      lock (fileLock)
      {
        File.AppendAllText(logPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {kind} {name}: {message}{Environment.NewLine}");
      }
    }
  }
}
