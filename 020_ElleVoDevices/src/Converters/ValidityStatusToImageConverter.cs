/*
 * Maps a ValidityStatus to a pack-relative image path string for a pass, warning or error icon.
 * Input that is not a ValidityStatus, and any status other than the three handled, yields
 * DependencyProperty.UnsetValue, which makes the binding use its fallback value instead of a path.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ElleVo.IODevice;


namespace ElleVo.Devices.Converters
{

    [ValueConversion(typeof(ValidityStatus), typeof(string))]
    public class ValidityStatusToImageConverter : IValueConverter
    {
        public object Convert(object value,
              Type targetType,
              object parameter,
              CultureInfo culture)
        {
            // Check for valid data 
            if(!(value is ValidityStatus))
                return DependencyProperty.UnsetValue;
 
            // return image based on value 
            switch ((ValidityStatus)value)
            {
                // Each case returns a path string rather than an ImageSource, leaving the bound
                // target to resolve it from the resource library assembly.
                case ValidityStatus.Ok:
                    return "/ElleVo.ResourceLibrary;component/images/img48_48/pass.png";
                   
                case ValidityStatus.Warning:
                    return "/ElleVo.ResourceLibrary;component/images/img48_48/Warning.png";

                case ValidityStatus.Error:
                    return "/ElleVo.ResourceLibrary;component/images/img48_48/Error.png";
            }

            // Reached for an enum value outside Ok, Warning and Error, for example an integer cast
            // to ValidityStatus.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value,
              Type targetType,
              object parameter,
              CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }

}
