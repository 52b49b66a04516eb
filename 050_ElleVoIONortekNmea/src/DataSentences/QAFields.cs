/*
 * Field positions of a QA sentence; each member's ordinal is the index QAHelpers reads from the
 * split array.
 */
namespace ElleVo.IO.NortekNmea.DataSentences
{
    public enum QAFields
    {
        Header,
        Date,
        Time,
        ValidCells,
        ErrorCode,
        StatusCode,
        QualityStatus,
        Amp1,
        Amp2,
        Amp3,
        Amp4,
        Cor1,
        Cor2,
        Cor3,
        Cor4,
        FOM1,
        FOM2,
        FOM3,
        FOM4
    }
}
