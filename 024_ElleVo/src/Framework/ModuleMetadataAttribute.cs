namespace ElleVo.Framework
{
    using System;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Provides Metadata parameters for a Module class.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public partial class ModuleMetadataAttribute : ExportAttribute
    {
        /// <summary>
        /// Exports the class under the IModuleMetaData contract; Level and LicenseGroup become its
        /// metadata. A null licenseGroup leaves LicenseGroup null.
        /// </summary>
        public ModuleMetadataAttribute(int level, string licenseGroup = null)
            : base(typeof(IModuleMetaData))
        {
            this.Level = level;
            this.LicenseGroup = licenseGroup;
        }

        /// <summary>
        /// Identifies the ordinal of a module
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Identifies the License Group.
        /// </summary>
        public string LicenseGroup { get; set; }
    }
}
