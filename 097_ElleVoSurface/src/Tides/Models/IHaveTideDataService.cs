/*
 * Exposes an IDataService factory, not a live data service itself.
 */
namespace ElleVo.Surface.Tides.Models
{
    public interface IHaveTideDataService
    {
        IDataService TideDataService { get; }
    }
}
