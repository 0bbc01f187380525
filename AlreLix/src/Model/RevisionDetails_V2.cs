namespace AlreLix.Model
{
  /// <summary>
  /// A revision inside a workspace tree; the same record as Revision, so a tree revision is seen as
  /// both.
  /// </summary>
  public class RevisionDetails_V2 : Revision
  {
  }
}
