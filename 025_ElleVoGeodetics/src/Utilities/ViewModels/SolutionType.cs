/*
 * Chooses whether a calculation is solved as direct or inverse.
 */
namespace ElleVo.Geodetics.Utilities.ViewModels
{
    public enum SolutionType
    {
        Direct = 0,
        Inverse = 1
    }
}
