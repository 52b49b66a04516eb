/*
 * Names five sentence formats, from PD0 valued 0 through AsciiEnsemble valued 4.
 */
namespace ElleVo.IO.Trdi
{
    public enum RdiSentenceType { PD0, PD4, PD3, PD5, AsciiEnsemble }
}
