/*
 * Names the sentence kinds this namespace knows; Bathy2000 is the only one.
 */
namespace ElleVo.IO.SubBottom
{
    public enum SentenceType
    {
        Bathy2000
    }
}
