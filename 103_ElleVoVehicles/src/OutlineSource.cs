/*
 * Chooses whether an outline comes from a file or dimensions.
 */
namespace ElleVo.Vehicles
{
    public enum OutlineSource
    {
        File,

        Dimensions
    }
}
