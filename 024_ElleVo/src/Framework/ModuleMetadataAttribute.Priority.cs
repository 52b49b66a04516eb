namespace ElleVo.Framework
{
    /// <summary>
    /// Named-argument form of the module metadata: <c>[ModuleMetadata(Priority = 210)]</c> gives the
    /// module the same ordinal as <c>[ModuleMetadata(210)]</c>.
    /// </summary>
    public partial class ModuleMetadataAttribute
    {
        /// <summary>
        /// Exports the class under the IModuleMetaData contract with Level 0 until a named
        /// argument sets it.
        /// </summary>
        public ModuleMetadataAttribute()
            : base(typeof(IModuleMetaData))
        {
        }

        /// <summary>
        /// The module's ordinal: another name for <see cref="Level"/>.
        /// </summary>
        public int Priority
        {
            get { return this.Level; }
            set { this.Level = value; }
        }
    }
}
