/*
 * Ok is 0 and NotOk is 1, not the letters noted beside them.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum SsbStatus
    {
        Ok,                 // = 'G'
        NotOk,              // = 'B'
    }
}
