/*
 * MEF export attribute that registers the decorated class as an IDeviceMetaData export and carries
 * its metadata: the device type, display name, optional logical groups and description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.IODevice
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public class DeviceMetadataAttribute : ExportAttribute
    {
        public DeviceMetadataAttribute(Type decoratedClassType, string name)
            : base(typeof(IDeviceMetaData))
        {
            Module = decoratedClassType;
            Name = name;
        }

        public Type Module { get; set; }
        public string Name { get; set; }
        public IEnumerable<string> LogicalGroups { get; set; }
        public string Description { get; set; }
    }
}
