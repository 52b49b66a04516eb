/*
 * Exposes a single read-only current string value.
 */
namespace ElleVo.NavViewCore.Observations
{
    public interface IStringData
    {
        string CurrentString { get; }
    }
}
