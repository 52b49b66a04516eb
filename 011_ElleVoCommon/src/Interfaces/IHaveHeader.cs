/*
 * Exposes a read-only header name string.
 */
namespace ElleVo.Common.Interfaces
{
    public interface IHaveHeader
    {
        string HeaderName { get; }
    }
}
