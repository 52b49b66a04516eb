/*
 * Marks a class for MEF export under the IExtensionMetaData contract, at most once per class. As a
 * metadata attribute, its Level and LicenseGroup properties travel with the export as metadata.
 */
using ElleVo.Common.Interfaces;
using System;
using System.ComponentModel.Composition;

namespace ElleVo.Common.Interfaces
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExtensionMetadataAttribute : ExportAttribute
    {
        public ExtensionMetadataAttribute(int level, string licenseGroup = null)
                    : base(typeof(IExtensionMetaData))
        {
            Level = level;
            LicenseGroup = licenseGroup;
        }

        public int Level { get; set; }

        public string LicenseGroup { get; set; }
    }
}
