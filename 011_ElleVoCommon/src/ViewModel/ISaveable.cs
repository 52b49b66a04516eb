/*
 * Editable state that can be saved or reverted. CanSave reports whether saving is allowed.
 */
namespace ElleVo.Common.ViewModel
{
    public interface ISaveable
    {
        void Save();
        void Revert();
        bool CanSave { get; }
    }
}
