namespace ElleVo.NavViewCore.Observations.DataSentences
{
    /// <summary>
    /// Each member stands for the character shown beside it in the sentence.
    /// </summary>
    public enum SsbAdditionalInfo
    {
        None,               // = '.' : No additional info included
        Compass,            // = 'C' : Compass reading included with each beacon position dataset
        Inclinometer,       // = 'I' : Inclinometer reading included with each beacon position dataset
        Depth,              // = 'D' : Depth reading included with each beacon position dataset
        Time,               // = 'T' : Time reading included with each beacon position dataset
        Velocity            // = 'V' : Medusa velocity included with each beacon position dataset
    }
}
