/*
 * Describes a named data source and its properties: each object exposes its item Type and a
 * property list, and each property points back to its Parent object and carries a
 * PropertyDescriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    public interface IDataSourceObject
    {
        string Name { get; }
        string FullName { get; }
        DataSource DataSource { get; set; }
        Type ItemType { get; }
        IEnumerable<IDataSourceProperty> Properties { get; }
    }

    public interface IDataSourceProperty
    {
        string Name { get; }
        string FullName { get; }
        IDataSourceObject Parent { get; }
        PropertyDescriptor Descriptor { get; }
    }
}
