/*
 * Upload kinds with explicit values, so their numbers stay fixed.
 */
namespace JallaLin.Model
{
    enum UploadType
    {
        Current = 0,
        Other = 1,
        RevisionCurrent = 2,
        RevisionOther = 3
    }
}
