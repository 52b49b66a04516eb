namespace ElleVo.IO.Rov.Lanbedex
{
    /// <summary>
    /// The LANBEDEX message types; each decode strategy reports its own through MessageDataType.
    /// </summary>
    public enum MessageDataType
    {
        LEXT1,

        /// <summary>
        /// The name LanbedexDevice uses for LEXT1.
        /// </summary>
        LextV1 = LEXT1
    }
}
