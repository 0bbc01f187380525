using System;

namespace AlreLix.REST
{
  /// <summary>
  /// The service refused the saved token (401).
  /// </summary>
  public class AuthorizationException : Exception
  {
    public AuthorizationException(string message) : base(message)
    {
    }
  }
}
