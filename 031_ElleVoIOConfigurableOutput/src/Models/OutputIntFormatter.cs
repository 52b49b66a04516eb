namespace ElleVo.IO.ConfigurableOutput.Models
{
	using Common;
	using global :: System.Xml.Linq;

	/// <summary>
	/// Class for formatting integer values
	/// </summary>
	public class OutputIntFormatter : DataFormatter
	{
		#region Constants
		/// <summary>
		/// The default format string.
		/// </summary>
		public const string DefaultFormat = "0.000";
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="OutputIntFormatter"/> class from a configurable item.
		/// </summary>
		/// <param name="dataProvider">Getter for the value to format</param>
		public OutputIntFormatter(IDataProvider dataProvider) : base(dataProvider)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="OutputIntFormatter"/> class from xml configuration data.
		/// </summary>
		/// <param name="xElement">The xml to use</param>
		public OutputIntFormatter(XElement xElement) : base(xElement)
		{
		}
		#endregion

		#region Public
		/// <summary>
		/// The Value to format as a string
		/// </summary>
		/// <value>An integer value.</value>
		public int? Value
		{
			get
			{
				return ((int?)DataProvider.GetValue(MaxAge)); 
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
			// The configured Format is applied to the integer text in the current culture.
			var value = Value;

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
