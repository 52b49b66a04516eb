/*
 * Lists three range test options, with implicit ordinals 0 to 2.
 */
namespace ElleVo.Acoustics.RangeTestTool.Models
{
    public enum RangeTestOption
    {
        MR,

        MI,

        SI
    }
}
