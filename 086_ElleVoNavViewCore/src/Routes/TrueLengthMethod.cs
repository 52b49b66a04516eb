/*
 * Ways of computing true length, fixed at values 0 to 2.
 */
namespace ElleVo.NavViewCore.Routes
{
    public enum TrueLengthMethod
    {
        Ellipsoidal = 0,
        Spatial = 1,
        SpatialProfile = 2
    }
}
