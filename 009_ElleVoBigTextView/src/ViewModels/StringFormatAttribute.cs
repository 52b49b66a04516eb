/*
 * Property attribute that carries a format string for a displayed value; the parameterless form
 * leaves StringFormat null.
 */
namespace ElleVo.BigTextView.ViewModels
{
    using System;

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class StringFormatAttribute : Attribute
    {
        public StringFormatAttribute()
        {
            this.StringFormat = null;
        }

        public StringFormatAttribute(string format)
        {
            this.StringFormat = format;
        }

        public string StringFormat { get; private set; }
    }
}
