using System;

namespace AlreLix.REST
{
  /// <summary>
  /// The service could not be reached, or its address is not set.
  /// </summary>
  public class ConnectionException : Exception
  {
    public ConnectionException(string message) : base(message)
    {
    }
  }
}
