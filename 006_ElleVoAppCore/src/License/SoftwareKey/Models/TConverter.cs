/*
 * Converts values between types through the TypeConverter registered for the target type.
 */
namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    using System;
    using System.ComponentModel;

    public static class TConverter
    {
        public static T ChangeType<T>(object value)
        {
            return (T)ChangeType(typeof(T), value);
        }

        public static object ChangeType(Type t, object value)
        {
            TypeConverter tc = TypeDescriptor.GetConverter(t);
            // Throws when the converter cannot handle the value's type.
            return tc.ConvertFrom(value);
        }

        public static void RegisterTypeConverter<T, TC>() where TC : TypeConverter
        {
            // After this, GetConverter for T returns TC, so ChangeType uses it.
            TypeDescriptor.AddAttributes(typeof(T), new TypeConverterAttribute(typeof(TC)));
        }
    }
}
