using System;

namespace AlreLix.Log
{
  /// <summary>
  /// Hands out loggers named after the type that uses them; all of them write to one log file.
  /// </summary>
  public static class LogManager
  {
    public static Logger GetLogger(Type type)
    {
      return new Logger(type.Name);
    }
  }
}
