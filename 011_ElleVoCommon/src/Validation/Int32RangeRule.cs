/*
 * Checks that buffer arguments describe a slice inside the array, and that text from a WPF binding
 * is a whole number within a set range. BufferValidation throws on the first bad argument it
 * finds. Int32RangeRule returns a failed ValidationResult with a message instead of throwing.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace ElleVo.Common.Validation
{
    public class BufferValidation
    {
        /// <summary>
        /// Accepts any slice from offset to offset + count inside the buffer, including an empty
        /// slice at the very end. With length 10, offset 10 and count 0 pass, but offset 4 and
        /// count 7 fail because only 6 bytes remain.
        /// </summary>
        public static void ValidateDataBufferParams(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(offset), $"Argument {nameof(offset)} must be greater than or equal to 0.");
            }
            if (offset > buffer.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset), $"Argument {nameof(offset)} cannot be greater than the length of {nameof(buffer)}.");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count), $"Argument {nameof(count)} must be greater than or equal to 0.");
            }
            // Comparing against buffer.Length - offset cannot overflow, because offset was already
            // checked to lie in 0..Length.
            if (count > buffer.Length - offset)
            {
                throw new ArgumentOutOfRangeException(nameof(count), $"Argument {nameof(count)} cannot be greater than the length of {nameof(buffer)} minus {nameof(offset)}.");
            }

        }
    }

    public class Int32RangeRule : ValidationRule
    {
        public int Min { get; set; }
        public int Max { get; set; }

        /// <summary>
        /// Empty text leaves the value at 0, so it passes only when 0 lies within Min..Max.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var numRangeValue = 0;

            try
            {
                // A null or non-string value, non-digit text and numbers beyond Int32 all throw
                // here and are reported through the catch. For example, "12a" fails with the parse
                // exception's message appended.
                if (((string)value).Length > 0)
                    numRangeValue = Int32.Parse((string)value);
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }

            if ((numRangeValue < Min) || (numRangeValue > Max))
            {
                return new ValidationResult(false,
                  "Please enter value in the range: " + Min + " - " + Max + ".");
            }

            return new ValidationResult(true, null);
        }
    }
}
