/*
 * Supplies a display title string and a metadata display string.
 */
namespace ElleVo.Common.Interfaces
{
    public interface IUserInteraction
    {
        string GetDisplayTitle();
        string GetMetaDataDisplay();
    }
}
