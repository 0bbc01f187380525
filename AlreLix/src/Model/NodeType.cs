/*
 * Enumerates three node kinds, with members spelled in lowercase.
 */
namespace AlreLix.Model
{
  public enum NodeType
  {
    directory,
    model,
    revision
  }
}
