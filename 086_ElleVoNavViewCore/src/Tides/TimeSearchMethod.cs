/*
 * Time lookup methods: nearest, linear or polynomial, valued 0 to 2.
 */
namespace ElleVo.NavViewCore.Tides
{
    public enum TimeSearchMethod
    {
        UseNearest,
        Linear,
        Polynomial,
    }
}
