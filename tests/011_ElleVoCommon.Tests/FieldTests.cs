/*
 * Checks that DelimitedFieldDefinition parses doubles and second-based time spans with its own
 * CultureInfo, whatever the thread culture is. Each case gives the host the opposite decimal
 * separator to the field. The finally block restores the thread culture so later tests are
 * unaffected.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class FieldTests
    {
        [Theory]
        [InlineData("de-DE", "en-US", "12.5", "1.5")]
        [InlineData("en-US", "de-DE", "12,5", "1,5")]
        public void NumbersAreReadInTheFieldCultureNotTheHosts(string host, string field, string number, string seconds)
        {
            var previous = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(host);
                var culture = CultureInfo.GetCultureInfo(field);

                var doubleField = new DelimitedFieldDefinition(FieldType.Double) { CultureInfo = culture };
                // UpdateField runs after CultureInfo and UnitName are set and before any string is
                // parsed, the order both fields here follow.
                doubleField.UpdateField();
                doubleField.SetFieldString(number);
                Assert.Equal(12.5, doubleField.Value);

                var timeSpanField = new DelimitedFieldDefinition(FieldType.TimeSpan) { CultureInfo = culture, UnitName = "Seconds" };
                timeSpanField.UpdateField();
                // "1.5" or "1,5" in the field's culture with unit Seconds becomes a TimeSpan of
                // 1.5 s.
                timeSpanField.SetFieldString(seconds);
                Assert.Equal(TimeSpan.FromSeconds(1.5), timeSpanField.Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }
    }
}
