namespace ElleVo.IO.Rov.CableFish.Models
{
    /// <summary>
    /// The position of each field in a comma-separated Cable Fish sentence, used as the array index
    /// by Helpers.Get. Field 0 is the sentence header; easting and northing are fields 6 and 7, as
    /// CableFishDataSentence reads them, and the nine members are the nine fields it requires.
    /// </summary>
    internal enum Fields
    {
        Header,
        Pitch,
        Altitude,
        Depth,
        Roll,
        WaterDepth,
        Easting,
        Northing,
        Layback
    }
}
