/*
 * Enumerates source kinds; only one member is currently defined.
 */
namespace AlreLix.Model
{
  public enum SourceType
  {
    SOLIDWORKS_PDM,
  }
}
