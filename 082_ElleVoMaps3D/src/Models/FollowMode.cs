/*
 * Lists the camera follow modes, from off through third-person, iso, side and top-down views.
 */
namespace ElleVo.Maps3D.Models
{
    public enum FollowMode
    {
        Off,
        ThirdPerson,
        Iso,
        Right,
        Left,
        TopDown,
    }
}
