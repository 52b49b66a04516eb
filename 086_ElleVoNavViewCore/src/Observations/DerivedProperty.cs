/*
 * Marker attribute with no data, allowed only on properties.
 */
using System;

namespace ElleVo.NavViewCore.Observations
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DerivedProperty : Attribute
    {
        public DerivedProperty()
        {
        }
    }
}
