using System;
using System.ComponentModel;
using System.Reflection;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// A selectable enumeration value for lists and combo boxes. It shows the value's
    /// <see cref="DescriptionAttribute"/> if it has one, else the value's name.
    /// </summary>
    public class EnumUnitViewModel<T> : ViewModelBase where T : struct, Enum
    {
        public EnumUnitViewModel(T value)
        {
            Value = value;
            var field = typeof(T).GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            DisplayName = field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }

        public T Value { get; }

        public override string ToString() => DisplayName;
    }

    public static class EnumUnitViewModelExtensions
    {
        public static EnumUnitViewModel<T> ToUnitViewModel<T>(this T value) where T : struct, Enum => new EnumUnitViewModel<T>(value);
    }
}
