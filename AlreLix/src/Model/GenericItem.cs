namespace AlreLix.Model
{
  /// <summary>
  /// Kinds of tree items, named as the service's type strings are when upper-cased.
  /// </summary>
  public class GenericItem
  {
    public enum TypeEnum
    {
      DIRECTORY,
      VIEWER_MODEL
    }
  }
}
