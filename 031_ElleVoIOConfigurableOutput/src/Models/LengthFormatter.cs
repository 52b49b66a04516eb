using System;
using System.Linq;
using System.Xml.Linq;

using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.IO.ConfigurableOutput.Models
{
	/// <summary>
	/// Class for formatting length values
	/// </summary>
	public class LengthFormatter : DataFormatter
	{
		/// <summary>
		/// The default format string for floating point values.
		/// </summary>
		public const string DefaultFormat = "0.000";

		/// <summary>
		/// Initializes a new instance of the <see cref="LengthFormatter" /> class from a configurable item.
		/// </summary>
		/// <param name="dataProvider">Getter for the value to format</param>
		public LengthFormatter(IDataProvider dataProvider) : base(dataProvider)
		{
			// Map units are the default until the user picks another unit.
			Format = DefaultFormat;
			LengthUnit = Length.Projected2DUnitOfMeasureCode;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LengthFormatter" /> class from xml configuration data.
		/// </summary>
		/// <param name="xElement">The xml to use</param>
		public LengthFormatter(XElement xElement) : base(xElement)
		{
			// Units holds the enum name. A UoMCode element, when present, is read second and
			// overrides Units.
			LengthUnit = xElement.GetElementValue("Units", LengthUnit);

			var uomCode = (int?) xElement.Element("UoMCode");
			if (uomCode != null)
			{
				LengthUnit = LengthUnits.ToLengthUnit((LengthUoMCode) uomCode.Value);
			}
		}

		/// <summary>
		/// Format xml configuration data
		/// </summary>
		/// <param name="name">The element name</param>
		/// <returns>An XElement containing the data</returns>
		public override XElement ToXElement(XName name)
		{
			var element = base.ToXElement(name);
			element.Add(new XElement("Units", LengthUnit));
			return element;
		}

		/// <summary>
		/// The Value to format as a string
		/// </summary>
		/// <value>A Length value.</value>
		public Length Value
		{
			get
			{
				// Unboxing to Length? requires the provider to return a boxed Length or null. Any
				// other type throws.
				var value = (Length?) DataProvider.GetValue(MaxAge);
				if (value == null)
				{
					return Length.Invalid;
				}

				return value.Value;
			}
		}

		/// <summary>
		/// The default measurement unit of length
		/// </summary>
		public LengthUnit LengthUnit
		{
			get; set;
		}

		/// <summary>
		/// The value to format as a string
		/// </summary>
		/// <param name="delimiter">Character to separate a multiple value output</param>
		/// <returns>The value of the property formatted as a string</returns>
		public override string ToFormattedString(string delimiter)
		{
			var value = Value;
			if (!value.IsValid)
			{
				return string.Empty;
			}

			// A format containing '+' is a station format. Station formats are always converted to
			// US survey feet, whatever LengthUnit says.
			if (Format.Contains('+'))
			{
				return Station.Format(Value.ToUnitType(ElleVo.Common.Units.LengthUnit.UsSurveyFoot), Format);
			}

			value = Value.ToUnitType(LengthUnit);
			return value.ToString(Format);
		}

		/// <summary>
		/// The current format as a string
		/// </summary>
		public static string[] FormatOptions =
		{
			"0",
			"0.0",
			"0.00",
			"0.000",
			"u",
			"0 u",
			"0.0 u",
			"0.00 u",
			"0.000 u",
			"#,##0 u",
			"#,##0.0 u",
			"#,##0.00 u",
			"#,##0.000 u",
			"#.##0 u",
			"#.##0,0 u",
			"#.##0,00 u",
			"#.##0,000 u",
			"#,##0",
			"#,##0.0",
			"#,##0.00",
			"#,##0.000",
			"#.##0",
			"#.##0,0",
			"#.##0,00",
			"#.##0,000",
			"i #+#0",
			"i #+#0.0",
			"i #+#0.00",
			"#+#0",
			"#+#0.0",
			"#+#0.00"
		};
	}
}
