/*
 * Names the two layout versions, implicitly valued 0 and 1.
 */
namespace ElleVo.IO.PipelayInput
{
    public enum PipelayInputConfigVersion
    {
        Version1_1,
        Version1_2
    };
}
