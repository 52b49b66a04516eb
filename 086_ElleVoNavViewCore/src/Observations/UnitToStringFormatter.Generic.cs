using ElleVo.Common.Events;
using ElleVo.Common.Units;
using System;


namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Formatter for converting a double value in base units to a string correctly converted to display units
    /// </summary>
    public sealed class UnitToStringFormatter<TU> : UnitToStringFormatter
    {
        private Func<TU, string> stringConverter;

        /// <summary>
        /// Creates a UnitToStringFormatter class for converting base units to the specified format
        /// </summary>
        /// <param name="propertySource">Source of the base value on which the converter works</param>
        /// <param name="id">Unique ID for the formatter</param>
        /// <param name="format">The desired output format</param>
        public UnitToStringFormatter(IPropertyProvider propertySource, Guid id, string format) :
            base(propertySource)
        {
            Id = id;
            // The cast throws InvalidCastException when the source does not provide values of type
            // TU, so the type argument must match the provider.
            PropertyProviderTU = (IPropertyProvider<TU>)propertySource;
            // Create converter to convert base value to display value and format that as a string
            UpdateFormat(format);
        }

        public IPropertyProvider<TU> PropertyProviderTU { get; }

        /// <summary>
        /// Return the string form of the current value
        /// </summary>
        public override string CurrentString
        {
            get
            {
                // With no current value the text is empty rather than a formatted default, so a
                // missing reading never shows as a number.
                if (PropertyProviderTU.CurrentProperty is not null)
                {
                    // Convert value to display value and then format that as a string
                    return stringConverter(PropertyProviderTU.CurrentProperty);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Event used to notify other modules that this formatter has changed requiring an update
        /// </summary>
        public event EventHandler<EventArgs<string>> NewString;

        /// <summary>
        /// NewString is raised only through this helper, which is not called from the members shown
        /// here.
        /// </summary>
        private void NotifyNewString(string text) => NewString?.Invoke(this, text);


        /// <summary>
        /// Update the formatting string from that specified
        /// </summary>
        public override void UpdateFormat(string format)
        {
            // The converter depends on both the unit and the format, so it is rebuilt on every
            // format change; the unit is read once from the provider at this point.
            Format = format;

            // Create converter to convert base value to display value and format that as a string
            stringConverter = UnitStringConverter.GetUnitStringConverter<TU>(PropertyProviderTU.Unit, Format);
        }

        public override void Initialize()
        {
        }

        public override void Cleanup()
        {
        }
    }
}
