/*
 * Declares three attributes. One goes on enum fields and links a value to an observation class,
 * which ObservationTypes reads by reflection. One goes on a class and names the unit type of its
 * main value. The third holds a resource key and looks up the localized description each time it
 * is read.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ElleVo.NavViewCore.Observations
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ObservationObjectTypeAttribute : Attribute
    {
        public ObservationObjectTypeAttribute(Type observationType)
        {
            ObservationType = observationType;
        }

        public Type ObservationType { get; private set; }
    }

    /// <summary>
    /// Attribute used at the class level to identify the value type of the observations primary property
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ObservationPrimaryPropertyTypeAttribute : Attribute
    {
        public ObservationPrimaryPropertyTypeAttribute(Type propertyType)
        {
            PropertyType = propertyType;
        }

        public Type PropertyType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ObservationDescriptionAttribute : Attribute
    {
        private readonly string resourceName;

        public ObservationDescriptionAttribute(string resourceName)
        {
            this.resourceName = resourceName;
        }

        /// <summary>
        /// The key is resolved through the ResourceManager on each read, so the current UI culture
        /// applies. A key with no matching resource gives null.
        /// </summary>
        public string Description => LocalizedResources.Strings.ResourceManager.GetString(resourceName);
    }
}
