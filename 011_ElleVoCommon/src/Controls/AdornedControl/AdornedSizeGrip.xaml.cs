/*
 * Two placements for an adorner relative to the element it decorates: inside or outside.
 */
namespace ElleVo.Common.Controls.AdornedControl
{
    public enum AdornerPlacement { Inside, Outside }
}
