/*
 * Nine anchor positions numbered 1 to 9 row by row, from top left to bottom right; there is no
 * zero member, so default(AttachmentPoint) matches no named value.
 */
namespace ElleVo.Common.Cad
{
    public enum AttachmentPoint
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9
    }
}
