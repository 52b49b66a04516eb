using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Returns booleans.
    /// </summary>
    public class BooleanFormatter : DataFormatter
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="dataProvider">The data provider.</param>
        public BooleanFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
        }

        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        public BooleanFormatter(XElement xElement) : base(xElement)
        {
        }

        /// <summary>
        /// The current boolean value.
        /// </summary>
        public bool? Value => (bool?)DataProvider.GetValue(MaxAge);

        /// <inheritdoc/>
        public override string ToFormattedString(string delimiter)
        {
            // Null means the provider had no value, for example none within MaxAge. The cast in
            // Value throws if the provider returns anything other than a bool.
            if (!Value.HasValue)
            {
                // Not a valid value.
                return string.Empty;
            }

            // This writes "1" or "0", not "True" or "False", so the field stays numeric in the
            // output.
            return Value.Value ? "1" : "0";
        }
    }
}
