/*
 * Keeps the contour configurations for a set of DTMs and stores them as an XML file in the local
 * working project folder. The constructor loads that file straight away. If it read any entries,
 * it starts contour generation in the background. SaveConfig writes the current list back to disk.
 * Generation matches each DTM with the configuration that has the same Id and runs only when that
 * configuration has contours enabled. Load and save failures go to the trace and are never thrown
 * to the caller.
 */
namespace ElleVo.Surface.SqlSurface.Models
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Xml.Linq;

	using ElleVo.Common;
	using ElleVo.Common.Coordinates;
	using ElleVo.Common.Helpers;
	using ElleVo.NavViewCore.DTM;

	/// <summary>
	/// Holds information for all contour configurations.
	/// </summary>
	public class ContourConfigurations
	{
		private IEnumerable<IDtm> dtms;

		private const string DefaultFilename = "Contours.xml";

		/// <summary>
		/// Initializes a new instance of the <see cref="ContourConfigurations"/> class.
		/// </summary>
		public ContourConfigurations(IEnumerable<IDtm> dtms)
		{
			this.dtms = dtms;
			this.Configurations = new List<ContourConfiguration>();
			this.LoadConfig();
		}

		/// <summary>
		/// Gets the list of configurations
		/// </summary>
		public IList<ContourConfiguration> Configurations { get; private set; }

		/// <summary>
		/// LoadConfig always reads from this path, and SaveConfig writes here when no path is
		/// given.
		/// </summary>
		private string ConfigFilePath => Path.Combine(Config.LocalWorkingProjectFolder, DefaultFilename);

		/// <summary>
		/// Saves the configuration XML file.
		/// </summary>
		public void SaveConfig(string filePath = null)
		{
            if (filePath == null) filePath = ConfigFilePath;
			try
			{

				XDocumentHelper.SaveDocument(filePath, new XComment("Northwind Contours"), this.ToXElement("ContourConfigurations"));
			}
			catch (Exception e)
			{
				Trace.WriteLine($"Failed to save contours file: {e.Message}");
			}
		}

		private XElement ToXElement(XName name)
		{
			var xel = new XElement(name, new XAttribute("Version", "1.0"));

			foreach (var config in this.Configurations)
			{
				// Null entries in Configurations are skipped, so they leave no element in the
				// saved file.
				if (config != null) xel.Add(config.ToXElement("ContourConfiguration"));
			}

			return xel;
		}

		/// <summary>
		/// Loads the configuration XML file.
		/// </summary>
		private void LoadConfig()
		{
			var projpath = ConfigFilePath;

			try
			{
				var doc = XDocumentHelper.LoadDocument(projpath, "ContourConfigurations");
				if (doc != null)
				{
					var configSettings = doc.Elements("ContourConfiguration");
					if (configSettings.Any())
					{
						foreach (var config in configSettings)
						{
							// The explicit Guid cast throws when the Id attribute is missing. The
							// outer catch then ends the load: configurations already added are
							// kept, and CreateContours is not called. Entries whose Id is an empty
							// Guid are ignored.
							var id = (Guid)config.Attribute("Id");
							if (id != Guid.Empty)
							{
								this.Configurations.Add(new ContourConfiguration(config));
							}
						}
					}

					if (this.Configurations.Any())
					{
						this.CreateContours();
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine($"Failed to load contours file: {e.Message}");
			}
		}

		/// <summary>
		/// Creates the contours task.
		/// </summary>
		public void CreateContours()
		{
			// The work runs on a thread-pool task, and the method returns before any contour is
			// built. ToList takes a snapshot of the DTMs, so the loop works on a copy rather than
			// the live sequence.
			Task.Run(() =>
				{
					foreach (var v in dtms.ToList())
					{
						var config = this.Configurations.FirstOrDefault(i => i.Id == v.Id);
						if (config != null) if (config.ContoursEnabled) config.CreateContours(v);
					}
				});
		}
	}
}
