namespace ElleVo.IODevice
{
    /// <summary>
    /// Input Tag type.
    /// </summary>
    public class RawInputDataTag : Tag
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RawInputDataTag"/> class.
        /// </summary>
        public RawInputDataTag()
        {
            // Uses the base layout unchanged; only the type code differs.
            TagType = TagType.RawInputData;
        }
    }
}
