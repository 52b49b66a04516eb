namespace ElleVo.Common
{
    /// <summary>
    /// An object with a position in an ordered sequence; SequencingService.Resequence numbers a
    /// sequence of them from 1.
    /// </summary>
    public interface ISequencedObject
    {
        int SequenceNumber { get; set; }
    }
}
