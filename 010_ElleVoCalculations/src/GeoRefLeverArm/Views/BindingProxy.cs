/*
 * A Freezable that holds one bindable Data value, so XAML can declare it as a resource and reach
 * that value from elsewhere.
 */
using System.Windows;

namespace ElleVo.Calculations.GeoRefLeverArm.Views {
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Required by Freezable so it can create new instances, for example when cloning.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
    }
}
