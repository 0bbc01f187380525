/*
 * Lists the part, assembly and drawing document kinds, plus Unknown.
 */
namespace JallaLin.Model
{
    public enum DocumentType
    {
        Part,
        Assembly,
        Drawing,
        Unknown
    }
}
