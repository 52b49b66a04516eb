/*
 * Abstracts a geoid model as a value looked up at two coordinates.
 */
namespace ElleVo.Geodetics.Geoid
{
    public interface IGeoidModel
    {
        double GetValue(double x, double y);
    }
}
