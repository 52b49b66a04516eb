/*
 * Adds to IDataLink a settable enabled flag, FailureCount and UpdateNow.
 */
namespace ElleVo.NetworkService.DataLinks.Models
{
    public interface IMasterDataLink : IDataLink
    {
        bool IsEnabled { get; set; }
        int FailureCount { get; }
        void UpdateNow();
    }
}
