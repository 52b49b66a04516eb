/*
 * Declares an empty internal model class with no members or behavior.
 */
namespace ElleVo.Acoustics.RangeTestTool.Models
{
    class CompattSetup
    {
    }
}
