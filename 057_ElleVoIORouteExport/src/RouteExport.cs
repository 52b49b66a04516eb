/*
 * Turns a list of export nodes into NMEA-style route sentences and writes them through the
 * device's serial IO channel. ExportRoute builds RTE sentences listing waypoint names, then one
 * WPL sentence per node with usable coordinates, then writes every sentence with a pause between
 * them. WriteDataSentence sends each sentence as ASCII and updates the decode status counters. The
 * Geographic2DCrs setter keeps a Removing handler on the chosen CRS, which blocks that CRS from
 * being removed, and the config methods save and restore it by CRS code.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.IO.RouteExport
{
	public class RouteExport : Device, IRouteExport
	{
		private IGeographic2DCrs geographic2DCrs;
		private IRoute route;
		/// <summary>
		/// Static, so all RouteExport instances share one dictionary, created on the first read of
		/// Resources.
		/// </summary>
		static System.Windows.ResourceDictionary resources = null;

		public RouteExport(Guid id) : base(id)
		{
			Name = "Route Export";
			// The transport splits incoming data on '\n', and the raw file format is None.
			IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"),
				() => Name,
				() => new SerialIOChannel(),
				(io) => new AsciiDataTransport(io.StreamResource, '\n'), RawFileFormat.None);

			Geographic2DCrs = null;
			Route = null;

		}

		public IGeographic2DCrs Geographic2DCrs
		{
			get { return geographic2DCrs; }
			set
			{
				// Unhooks the previous CRS first, so a CRS that is no longer in use stops blocking
				// its own removal.
				if (geographic2DCrs != null)
					geographic2DCrs.Removing -= OnGeodesyRemoving;
				geographic2DCrs = value;
				if (geographic2DCrs != null)
					geographic2DCrs.Removing += OnGeodesyRemoving;
			}
		}

		public IRoute Route
		{
			get { return route; }
			set { route = value; }
		}

		public override XElement ConfigToXElement(XElement config)
		{
			config.Add(new XAttribute("Version", "1.0"));
			if (Geographic2DCrs != null)
				config.Add(new XElement("GeographicCrsId", Geographic2DCrs.CrsCode));

			return config;
		}

		public override void ConfigFromXElement(XElement config)
		{
			// The int? cast gives null when the element is absent, which leaves the CRS untouched;
			// an unknown code sets it to null through FirstOrDefault.
			var crsCode = (int?)config.Element("GeographicCrsId");
			if (crsCode != null)
				Geographic2DCrs = Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.CrsCode == crsCode.Value);
		}

		public override System.Windows.ResourceDictionary Resources
		{
			get
			{
				if (resources == null)
				{
					resources = new Views.Dictionary();
				}
				return resources;
			}
		}

		public override DeviceViewModel CreateViewModel()
		{
			return new ViewModels.MainViewModel(this);
		}

		public async Task ExportRoute(string routeName, List<ExportNode> exportNodes, Func<Geographic2D, Geographic2D> outputTransformation, IProgress<string> progress, System.Threading.CancellationToken ct)
		{
			progress.Report("Calculating waypoints.");

			// Output route message

			var exportMessages = new List<string>();
			progress.Report("Generating RTE messages.");

			// Route messages limited to 10 waypoints per string

			int numberWaypoints = exportNodes.Count;
			// Rounds up, e.g. 23 waypoints give 23 / 10 = 2 plus 1 for the remainder, so 3
			// sentences holding 10, 10 and 3 names; an empty list gives no RTE sentences.
			int numberStrings = numberWaypoints / 10;
			if (numberWaypoints % 10 != 0)
				numberStrings++;
			int wpIndex = 0;
			for (int j = 0; j < numberStrings; j++)
			{
				string output = string.Format("$INRTE,{0},{1},{2},{3}", numberStrings, j + 1, "c", routeName);
				// wpIndex carries over from one sentence to the next, so each name appears once
				// across all the RTE sentences.
				for (int k = 0; wpIndex < numberWaypoints && k < 10; wpIndex++, k++)
				{
					output += string.Format(",{0}", exportNodes[wpIndex].Name);
				}
				exportMessages.Add(NmeaSentence.AppendChecksum(output) + "\r\n");
			}

			// Output route node messages

			progress.Report("Generating WPL messages.");

			// Waypoint messages
			wpIndex = 0;
			foreach (var wp in exportNodes)
			{
				Geographic2D coord = null;
				// A node is skipped when its own or its transformed coordinate is invalid, so
				// there can be fewer WPL sentences than names listed in the RTE sentences.
				if (wp.Geographic2D.IsValid)
					coord = outputTransformation(wp.Geographic2D);
				if (coord != null && coord.IsValid)
					exportMessages.Add(NmeaSentence.AppendChecksum(string.Format("$INWPL,{0:DDMM.MMMMM,I},{1:DDDMM.MMMMM,I},{2}", coord.Lat, coord.Lon, wp.Name)) + "\r\n");
			}

			// Output

			var outputMessageCount = 0;
			foreach (var item in exportMessages)
			{
				// Reports progress on the 1st, 11th, 21st and later messages in steps of ten.
				if (outputMessageCount % 10 == 0)
					progress.Report(string.Format("Output {0} of {1} messages.", outputMessageCount + 1, exportMessages.Count));
				WriteDataSentence(item);
				outputMessageCount++;
				// Cancelling ct makes Task.Delay throw after the current message has been written,
				// which ends the loop.
				await Task.Delay(TimeSpan.FromMilliseconds(100), ct);
			}
		}

		public void WriteDataSentence(string outputStr)
		{
			byte[] dataArray = System.Text.Encoding.ASCII.GetBytes(outputStr);
			IoStrategy.WriteData(dataArray, 0, dataArray.Length, false);
			DecodeStatus.Sentences++;
			DecodeStatus.PetTheDog();
		}

		void OnGeodesyRemoving(object sender, CancelEventArgs<TraceData> e)
		{
			// Filling in the message and setting Cancel tells whoever raised Removing why the CRS
			// is kept.
			e.Value.Message = $"{Geographic2DCrs.CrsDescription} is used by the {DataSource.FullName}.";
			e.Cancel = true;
		}
	} // class RouteExport
}
