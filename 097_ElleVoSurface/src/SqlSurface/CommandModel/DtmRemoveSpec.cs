namespace ElleVo.Surface.SqlSurface.CommandModel
{
    /// <summary>
    /// Spec for the removal of a dtm
    /// </summary>
    internal class DtmRemoveSpec
    {
        /// <summary>
        /// Identifier of the dtm to remove; it cannot change after construction.
        /// </summary>
        public int      Id               { get; protected set; }

        /// <summary>
        /// Constructed with values in this spec.
        /// </summary>
        public DtmRemoveSpec(int id)
        {
            Id = id;
        }
    }
}
