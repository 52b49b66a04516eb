using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.IO.ConfigurableOutput.Models
{
	/// <summary>
	/// Formats a geographic value in the required coordinate system as latitude, longitude, northing and easting
	/// </summary>
	public class Geographic2DFormatter : DataFormatter
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="Geographic2DFormatter"/> class from a configurable item.
		/// </summary>
		/// <param name="dataProvider">Getter for the value to format</param>
		public Geographic2DFormatter(IDataProvider dataProvider) : base(dataProvider)
		{
			// New formatters follow the working CRS.
			HorizontalCrs = Geodesy.Instance.Working;
			UseWorkingCrs = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Geographic2DFormatter"/> class from xml configuration data.
		/// </summary>
		/// <param name="element">The xml to use</param>
		public Geographic2DFormatter(XElement element) : base(element)
		{
			var crsId = element.Element("GeographicCrsId");

			{
				// An absent or empty GeographicCrsId element casts to null and leaves the CRS
				// unset, so the working-CRS fallback below applies. The same fallback covers a
				// code that matches no available CRS.
				var crsCode = (int?) crsId;

				if (crsCode != null)
				{
					HorizontalCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(i => i.CrsCode == crsCode.Value);
				}
			}

			// Missing crs defaults to working crs
			if (HorizontalCrs == null)
			{
				HorizontalCrs = Geodesy.Instance.Working;
			}

			// Older XML without the attribute loads as false, meaning output is converted to the
			// stored CRS.
			UseWorkingCrs = element.GetAttributeValue("UseWorkingCrs", false);

			var itemElement = element.Element("Items");
			if (itemElement != null)
			{
				var outputItems = new List<FormattableItem>();
				// A bad item is traced and skipped, so the rest of the configuration still loads.
				foreach (var xmlElement in itemElement.Elements("Item"))
				{
					try
					{
						var item = new FormattableItem(xmlElement);
						outputItems.Add(item);
					}
					catch (Exception e)
					{
						Trace.WriteLine(string.Format("Failed to load field in configurable output {0} : {1}", Name, e.Message));
					}
				}
				// With no Items element, OutputItems stays null and ToFormattedString returns an
				// empty string.
				OutputItems = outputItems;
			}
		}
		#endregion

		#region Application Settings
		/// <summary>
		/// Format xml configuration data
		/// </summary>
		/// <param name="name">The element name</param>
		/// <returns>An XElement containing the data</returns>
		public override XElement ToXElement(XName name)
		{
			var element = base.ToXElement(name);

			if (HorizontalCrs != null)
			{
				// The CRS is saved by code, and the constructor looks it up again among the
				// available CRSs on load.
				element.Add(new XElement("GeographicCrsId", HorizontalCrs.CrsCode));
			}

			element.Add(new XAttribute("UseWorkingCrs", UseWorkingCrs));

			if (OutputItems != null)
			{
				var items = new XElement("Items");
				foreach (var item in OutputItems)
				{
					items.Add(item.ToXElement("Item"));
				}
				element.Add(items);
			}
			return element;
		}
		#endregion

		#region Public
		/// <summary>
		/// Get the working crs value
		/// </summary>
		public Geographic2D Value
		{
			get
			{
				// The provider is read twice, so the cast may apply to a newer reading than the
				// one checked for null.
				if (DataProvider.GetValue(MaxAge) == null)
				{
					return Geographic2D.Invalid;
				}
				return (Geographic2D) DataProvider.GetValue(MaxAge);
			}
		}

		/// <summary>Inputs:
		///		The horizontal crs for the value
		///		Output: 
		///		A valid projected coordinate.</summary>
		/// <value>A IHorizontalCrs value indicating the Crs to use.</value>
		public IHorizontalCrs HorizontalCrs
		{
			get
			{
				return horizontalCrs;
			}

			set
			{
				// Only the CRS currently held keeps a Removing handler. Setting null, as Dispose
				// does, detaches it.
				if (horizontalCrs != null)
				{
					horizontalCrs.Removing -= OnGeodesyRemoving;
				}

				horizontalCrs = value;

				if (horizontalCrs != null)
				{
					horizontalCrs.Removing += OnGeodesyRemoving;
				}
			}
		}

		/// <summary>Inputs:
		///		Indicates if working Crs is to be used.
		///		Output:
		///		A valid boolean value.</summary>
		/// <value>True if working Crs is used.</value>
		public bool UseWorkingCrs
		{
			get; set;
		}

		/// <summary>
		/// The output items grid, geographic position etc.
		/// </summary>
		public IList<FormattableItem> OutputItems
		{
			get; set;
		}

		/// <summary>The projected Crs has been modified</summary>
		/// <param name="sender">Standard sender parameter for CrsRemoving</param>
		/// <param name="e">Standard e parameter for CrsRemoving</param>
		private void OnGeodesyRemoving(object sender, CancelEventArgs<TraceData> e)
		{
			// Vetoes removal of the CRS while this output uses it, and sets the reason message on
			// the event data.
			e.Value.Message = string.Format("{0} is used by {1}.", horizontalCrs.CrsDescription, "Configurable Output");
			e.Cancel = true;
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
			var outputItems = OutputItems;
			// Value is a struct and never null, so an invalid position still reaches the item
			// loop, where each item is skipped.
			if (outputItems == null || outputItems.Count == 0 || Value == null)
			{
				return string.Empty;
			}

			var geographic = Geographic2D.Invalid;
			Projected2D projected = Projected2D.Invalid;

			// The working path projects with the working CRS. Otherwise the position is converted
			// into the chosen CRS. A geographic CRS leaves projected invalid, so northing and
			// easting come out empty.
			if (UseWorkingCrs)
			{
				geographic = Value;
				projected = geographic.ToProjected2D();
			}
			else
			{
				if (horizontalCrs is IProjectedCrs projectedCrs)
				{
					geographic = projectedCrs.FromWorking(Value);
					projected = projectedCrs.GeoToGrid(geographic);
				}
				else if (horizontalCrs is IGeographic2DCrs geo2DCrs)
				{
					geographic = geo2DCrs.FromWorking(Value);
				}
			}

			var builder = new StringBuilder();
			for (var index = 0; index < outputItems.Count; index++)
			{
				var item = outputItems[index];
				switch (item.Type)
				{
					case OutputItem.GeographicLatitude:
						if (geographic.IsValid)
						{
							builder.Append(WithAlignment(geographic.Lat.ToString(item.Format), item.Alignment));
						}
						break;

					case OutputItem.GeographicLongitude:
						if (geographic.IsValid)
						{
							builder.Append(WithAlignment(geographic.Lon.ToString(item.Format), item.Alignment));
						}
						break;

					case OutputItem.ProjectedNorthing:
						if (projected.IsValid)
						{
							builder.Append(WithAlignment(projected.Northing.ToString(item.Format), item.Alignment));
						}
						break;

					case OutputItem.ProjectedEasting:
						if (projected.IsValid)
						{
							builder.Append(WithAlignment(projected.Easting.ToString(item.Format), item.Alignment));
						}
						break;
				}

				// The delimiter is written even when an item produced no text, so field positions
				// stay fixed. For example, four items with only latitude valid give "lat,,,".
				if (index != outputItems.Count - 1)
				{
					builder.Append(delimiter);
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Release all resources used by this service.
		/// </summary>
		public override void Dispose()
		{
			HorizontalCrs = null;
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Preset strings in the geodetic angle format syntax. They are passed to the Lat and Lon
		/// ToString calls as item formats.
		/// </summary>
		public static string[] GeographicFormatOptions =
		{
			"id",
			"id.d",
			"id.dd",
			"id.ddd",
			"id.ddddd",
			"id.dddddd",
			"di",
			"d.di",
			"d.ddi",
			"d.dddi",
			"d.dddddi",
			"d.ddddddi",
			"id mm",
			"id mm.m",
			"id mm.mm",
			"id mm.mmm",
			"id mm.mmmm",
			"id mm.mmmmm",
			"d mmi",
			"d mm.mi",
			"d mm.mmi",
			"d mm.mmmi",
			"d mm.mmmmi",
			"d mm.mmmmmi",
			"id mm ss",
			"id mm ss.s",
			"id mm ss.ss",
			"id mm ss.sss",
			"id mm ss.ssss",
			"d mm ssi",
			"d mm ss.si",
			"d mm ss.ssi",
			"d mm ss.sssi",
			"d mm ss.sssi",
			"id°",
			"id.d°",
			"id.dd°",
			"id.ddd°",
			"id° mm'",
			"id° mm.m'",
			"id° mm.mm'",
			"id° mm.mmm'",
			"id° mm.mmmm'",
			"id° mm.mmmmm'",
			"id° mm' ss\"",
			"id° mm' ss.s\"",
			"id° mm' ss.ss\"",
			"id° mm' ss.sss\"",
			"id° mm' ss.ssss\"",
			"i d°",
			"i d.d°",
			"i d.dd°",
			"i d.ddd°",
			"i d° mm'",
			"i d° mm.m'",
			"i d° mm.mm'",
			"i d° mm.mmm'",
			"i d° mm.mmmm'",
			"i d° mm.mmmmm'",
			"i d° mm' ss\"",
			"i d° mm' ss.s\"",
			"i d° mm' ss.ss\"",
			"i d° mm' ss.sss\"",
			"i d° mm' ss.ssss\"",
			"d°i",
			"d.d°i",
			"d.dd°i",
			"d.ddd°i",
			"d° mm'i",
			"d° mm.m'i",
			"d° mm.mm'i",
			"d° mm.mmm'i",
			"d° mm.mmmm'i",
			"d° mm.mmmmm'i",
			"d° mm' ss\"i",
			"d° mm' ss.s\"i",
			"d° mm' ss.ss\"i",
			"d° mm' ss.sss\"i",
			"d° mm' ss.ssss\"i",
			"d° i",
			"d.d° i",
			"d.dd° i",
			"d.ddd° i",
			"d° mm' i",
			"d° mm.m' i",
			"d° mm.mm' i",
			"d° mm.mmm' i",
			"d° mm.mmmm' i",
			"d° mm.mmmmm' i",
			"d° mm' ss\" i",
			"d° mm' ss.s\" i",
			"d° mm' ss.ss\" i",
			"d° mm' ss.sss\" i",
			"d° mm' ss.ssss\" i",
		};

		/// <summary>
		/// The default latitude format string
		/// </summary>
		public const string DefaultLatitudeFormat = "idd mm.mmmm";

		/// <summary>
		/// The default longitude format string
		/// </summary>
		public const string DefaultLongitudeFormat = "iddd mm.mmmm";

		/// <summary>
		/// The default northing format string
		/// </summary>
		public const string DefaultNorthingFormat = "N 0.00 u";

		/// <summary>
		/// The default easting format string
		/// </summary>
		public const string DefaultEastingFormat = "E 0.00 u";

		/// <summary>
		/// The available format strings for projected values
		/// </summary>
		public static string[] ProjectedFormatOptions =
		{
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

		#region Private properties
		/// <summary>Allocated space for the Projected dataType object.</summary>
		private IHorizontalCrs horizontalCrs;
		#endregion
	}
}
