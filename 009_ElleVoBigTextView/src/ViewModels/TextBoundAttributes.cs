/*
 * Declares five marker attributes, each allowed only on properties, that tag a property as a
 * northing, easting, elevation, sound velocity or station value. They hold no data, so code that
 * reads them can only test whether one is present on a property.
 */
namespace ElleVo.BigTextView.ViewModels
{
    #region Using Directives
using System;
    #endregion

    #region TextBound attribute classes

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NorthingAttribute : Attribute
    {
        public NorthingAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EastingAttribute : Attribute
    {
        public EastingAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ElevationAttribute : Attribute
    {
        public ElevationAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SoundVelocityAttribute : Attribute
    {
        public SoundVelocityAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class StationAttribute : Attribute
    {
        public StationAttribute()
        {
        }
    }

    #endregion TextBound attribute classes
}
