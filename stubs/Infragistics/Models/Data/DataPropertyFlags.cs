// Stand-in for Infragistics: options of a model data property.
using System;

namespace Infragistics.Models.Data;

[Flags]
public enum DataPropertyFlags
{
    None = 0,
    AlwaysGetDescriptor = 1,
    AlwaysSetDescriptor = 2,
    AutoCreateDescriptor = 4,
}
