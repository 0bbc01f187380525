/*
 * Enumerates login outcomes: success, rejection, or failure to connect.
 */
namespace AlreLix.REST
{
  public enum LogInStatus
  {
    LogIn,
    Unauthorized,
    ConnectionProblem
  }
}
