/*
 * Factory creating ITideDataService instances; each result is IDisposable.
 */
namespace ElleVo.Surface.Tides.Models
{
    public interface IDataService
    {
        ITideDataService CreateTideDataService();
    }
}
