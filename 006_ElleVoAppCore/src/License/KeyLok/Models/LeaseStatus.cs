/*
 * Lease states that IDongleApi.GetLeaseStatus returns, declared in order from zero.
 */
namespace ElleVo.AppCore.License.KeyLok.Models
{
    enum LeaseStatus
    {
        NoLeaseDate,
        LeaseDateSet,
        LeaseExpired,
        SystemDateSetBack,
        LeaseDateBad,
        LeaseDateCorrupt
    }
}
