using System;
using System.Globalization;
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public class Int32RangeRule : ValidationRule
    {
        public int Min { get; set; }
        public int Max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int parsed = 0;
            try
            {
                // An empty string skips parsing, so parsed stays 0 and is then checked against the
                // range; it passes only when Min <= 0 <= Max.
                if (((string)value).Length > 0)
                {
                    parsed = int.Parse((string)value);
                }
            }
            catch (Exception e)
            {
                // Any parse failure, including overflow past Int32 limits, ends here, and the
                // exception message is shown to the user.
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }
            // Both bounds are inclusive: with Min 1 and Max 10, "1" and "10" pass, while "0" and
            // "11" fail.
            if (parsed < Min || parsed > Max)
            {
                return new ValidationResult(false,
                    "Please enter value in the range: " + Min + " - " + Max + ".");
            }
            return new ValidationResult(true, null);
        }
    }
}
