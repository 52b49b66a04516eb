namespace ElleVo.Framework
{
    /// <summary>
    /// Named-argument form <c>[ModuleMetadata(Order = 50)]</c>: the same ordinal as <c>[ModuleMetadata(50)]</c>.
    /// </summary>
    public partial class ModuleMetadataAttribute
    {
        /// <summary>
        /// The module's ordinal: another name for <see cref="Level"/>.
        /// </summary>
        public int Order
        {
            get { return this.Level; }
            set { this.Level = value; }
        }
    }
}
