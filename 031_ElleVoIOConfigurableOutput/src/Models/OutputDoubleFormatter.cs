namespace ElleVo.IO.ConfigurableOutput.Models
{
	using Common;
	using global :: System.Xml.Linq;

	/// <summary>
	/// Class for formatting floating point values
	/// </summary>
	public class OutputDoubleFormatter : DataFormatter
	{
		#region Constants
		/// <summary>
		/// The default format string for floating point values.
		/// </summary>
		public const string DefaultFormat = "0.000";
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="OutputDoubleFormatter"/> class from a configurable item.
		/// </summary>
		/// <param name="dataProvider">Getter for the value to format</param>
		public OutputDoubleFormatter(IDataProvider dataProvider) : base(dataProvider)
		{
			// Only this constructor sets the default format. A formatter loaded from XML keeps
			// whatever Format the base constructor restores.
			Format = DefaultFormat;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="OutputDoubleFormatter"/> class from xml configuration data.
		/// </summary>
		/// <param name="xElement">The xml to use</param>
		public OutputDoubleFormatter(XElement xElement) : base(xElement)
		{
		}
		#endregion

		#region Public
		/// <summary>
		/// The Value to format as a string
		/// </summary>
		/// <value>A floating point value.</value>
		public double? Value
		{
			get
			{
				// The cast requires a boxed double or null. An int or float from the provider
				// throws.
				return ((double?)DataProvider.GetValue(MaxAge)); 
			}
		}
		#endregion

		#region IDataFormatter
		/// <summary>
		/// The value to format as a string
		/// </summary>
		/// <param name="delimiter">Character to separate a multiple value output</param>
		/// <returns>The value of the property formatted as a string</returns>
		public override string ToFormattedString(string delimiter)
		{
			var value = Value;

			// ToString(Format) uses the current culture, so entries such as "#.##0,0" depend on
			// the machine's separators.
			return value == null ? string.Empty : value.Value.ToString(Format);
		}
		#endregion

		#region Public properties
		/// <summary>
		/// The current format as a string
		/// </summary>
		public static string[] FormatOptions =
		{
			"0",
			"0.0",
			"0.00",
			"0.000",
			"#,##0",
			"#,##0.0",
			"#,##0.00",
			"#,##0.000",
			"#.##0",
			"#.##0,0",
			"#.##0,00",
			"#.##0,000"
		};
		#endregion
	}
}
