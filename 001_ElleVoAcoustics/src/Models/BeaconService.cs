using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Acoustics.LocalizedResources;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Acoustics.Models
{
	/// <summary>
	/// Provides a service to load/save/publish beacon data 
	/// </summary>
	[Export(typeof(IBeaconService))]
    class BeaconService : IBeaconService, IUniqueName, ILoadable, IGuardRemoval<Beacon>
    {
	    internal const string BeaconConfigFileName = "Beacons.xml";

		private static Guid BeaconServiceId = new Guid("659D7842-00F5-4CFB-9476-0B4655BC7E13");
		
		readonly object syncLock;
	    private readonly DataSource dataSource;
	    private readonly List<Beacon> beacons;
	    private bool _configLoaded;
	    private string _failedLoadPath;
	    private Dictionary<string, Beacon> _usblSensors = new Dictionary<string, Beacon>();

	    public BeaconService()
	    {
		    syncLock = new object();

		    beacons = new List<Beacon>();

			// Create data source onto which to add acoustic services
		    dataSource = DataSourceFactory.Create(this);

		    // Add this service's data source to the observation pipeline
			RealTimeObservationService.Instance.AddDataSource(dataSource);
	    }

		/// <summary>
		/// Gets the FilePath for the beacon config with respect to the current project.
		/// </summary>
		private string WorkingFilePath
		{
			get { return Path.Combine(Config.LocalConfigProjectFolder, BeaconConfigFileName); }
		}

	    public void SaveConfig(string filePath = null)
	    {
			// If the path is not set, use the working directory.  This is so we don't overwrite the filepath of the
			// original directory that we are loading the config from.
			filePath = filePath ?? WorkingFilePath;

			// A file that could not be fully loaded is not written over with a partial list.
			if (string.Equals(filePath, _failedLoadPath, StringComparison.OrdinalIgnoreCase))
			{
				Trace.WriteLine(string.Format("Beacons config not saved, it did not load fully: {0}", filePath));
				return;
			}

			try
			{
				// Failures are only traced; callers never see a save error.
				XDocumentHelper.SaveDocument(filePath, new XComment("Northwind Beacons"), BeaconsToXElement("Beacons"));
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Source);
				Trace.WriteLine(ex.Message);
			}
	    }

	    public void LoadConfig(string filePath = null)
	    {
			// If the path is not set, use the working directory.  This is so we don't overwrite the filepath of the
			// original directory that we are loading the config from.
			filePath = filePath ?? WorkingFilePath;

			try
			{
				// Load errors are traced, and the service is still marked loaded below.
				XDocumentHelper.LoadDocument(filePath, "Beacons", BeaconsFromXElement);
				_failedLoadPath = null;
			}
			catch (Exception ex)
			{
				_failedLoadPath = filePath;
				Trace.WriteLine(string.Format("Failed to load beacons config: {0}", ex.Message));
			}

			// Set even after a failed load, which turns on the beacon cap in FindUsblSensor.
			_configLoaded = true;
	    }

		/// <summary>
		/// Serialize the BeaconManager to an XCOntainer
		/// </summary>
		private XElement BeaconsToXElement(XName name)
		{
			var beacons = new XElement(name);
			this.beacons.ForEach(i => beacons.Add(i.ToXElement("Beacon")));
			return beacons;
		}

		/// <summary>
		/// Deserialize the BeaconManager from an XCOntainer
		/// </summary>
		private void BeaconsFromXElement(XElement element)
		{
			if (element == null)
			{
				return;
			}

			// Load Beacons
			foreach (var beaconXml in element.Elements("Beacon"))
			{
				// Elements the factory rejects return null and are skipped, not fatal.
				var beacon = BeaconFactory.CreateFromXElement(beaconXml);
				if (beacon != null)
				{
					// Uses DoAdd so loading does not save the file once per beacon.
					DoAdd(beacon);
				}
			}
		}

		#region IBeaconService members

		#region Implementation of IUniqueName

        /// <summary>
        /// ID
        /// </summary>
        public Guid Id
        {
            get { return BeaconServiceId; }
        }

        /// <summary>
        /// Static Name
        /// </summary>
        public string Name
        {
            get { return Strings.Beacons; }
        }

        /// <summary>
        /// Static Description
        /// </summary>
        public string Description
        {
            get { return Strings.Beacons; }
        }

        #endregion

		/// <summary>
		/// Gets the <see cref="DataSource"/> associated with this service
		/// </summary>
		public DataSource DataSource { get { return dataSource; } }

		public IEnumerable<Beacon> Beacons { get { return beacons; } }
        
		public void Add(Beacon item)
		{
			DoAdd(item);
			// Every public add writes the whole list to disk at once.
			SaveConfig();
		}

		private void DoAdd(Beacon item)
		{
			if (item == null)
			{
				return;
			}

			beacons.Add(item);
			// Subscribing makes beacon edits refresh the lookup and save the config; DoRemove
			// unsubscribes.
			item.Changed += OnBeaconChanged;

			dataSource.AddChild(item.DataSource);

			// The lookup is rebuilt before listeners are told, so they can find the new beacon's
			// sensor.
			RefreshUsblSensors();

			NotifyAdded(item);
		}
		
		public void Remove(Beacon item)
		{
			if (item == null)
			{
				return;
			}
			
			try
			{
				// A Removing handler that throws aborts the removal, and the exception reaches the
				// caller with the list untouched.
				NotifyAttemptingRemoval(item);
			}
			catch
			{
				throw;
			}
			
			DoRemove(item);
			SaveConfig();
		}
		
		private void DoRemove(Beacon item)
		{
			beacons.Remove(item);
			item.Changed -= OnBeaconChanged;
			
			dataSource.RemoveChild(item.DataSource);
			
			RefreshUsblSensors();
			
			NotifyRemoved(item);
		}

	    #region ILoadable

		/// <summary>
		/// Load beacon service - implies that beacons were added
		/// </summary>
	    public void Load()
	    {
            LoadConfig();
            NotifyLoaded();
	    }

        public void OnLoaded()
		{
		}

		public void Unload()
        {
        }

		public void OnUnloaded()
		{
		}

	    #endregion

	    #region Reactive

		/// <summary>
		/// A beacon's code or alias may have changed, so the lookup is rebuilt before saving.
		/// </summary>
		private void OnBeaconChanged(object sender, EventArgs e)
		{
			RefreshUsblSensors();
			SaveConfig();
			NotifyConfigChanged();
		}

		/// <summary>
		/// Raised upon add
		/// </summary>
		public event EventHandler<EventArgs<Beacon>> Added;
		
		private void NotifyAdded(Beacon item)
		{
			if (item == null)
			{
				return;
			}
			
			var handler = Added;
			
			if (handler != null)
			{
				try
				{
					handler(this, new EventArgs<Beacon>(item));
				}
				catch
				{
					// ignored
				}
			}
		}

		/// <summary>
		/// Raised upon remove
		/// </summary>
		public event EventHandler<EventArgs<Beacon>> Removed;
		
		private void NotifyRemoved(Beacon item)
		{
			if (item == null)
			{
				return;
			}
			
			var handler = Removed;
			
			if (handler != null)
			{
				try
				{
					handler(this, new EventArgs<Beacon>(item));
				}
				catch
				{
					// ignored
				}
			}
		}

        /// <summary>
        /// Raised when this module has been loaded.
        /// </summary>
        public event EventHandler Loaded;

        private void NotifyLoaded()
        {
            var handler = Loaded;
            
            if (handler != null)
            {
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch
                {
                    // ignored
                }
            }
        }
		
		/// <summary>
		/// Raised upon removal
		/// </summary>
		public event EventHandler<EventArgs<Beacon>> Removing;

		/// <summary>
		/// Fire the event signaling remove is imminent.  This serves as hook for error checking.  If an exception is thrown
		/// the removal will be prevented.
		/// </summary>
		public void NotifyAttemptingRemoval(Beacon item)
		{
			if (item != null)
			{
				var handler = Removing;
				if (handler != null)
				{
					// Exceptions are deliberately not caught here; they are how subscribers veto a
					// removal.
					handler(this, new EventArgs<Beacon>(item));
				}
			}
		}

		/// <summary>
		/// Raised upon changes which should be persisted
		/// </summary>
		public event EventHandler<EventArgs> ConfigChanged;

		private void NotifyConfigChanged()
		{
			var handler = ConfigChanged;

			if (handler == null)
			{
				return;
			}

			try
			{
				handler(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				Trace.Write(ex.Message);
			}
		}

		#endregion

		private void RefreshUsblSensors()
		{
			var dictionary = new Dictionary<string, Beacon>();
			// Code and alias share one key space; on a clash the first beacon in list order wins,
			// later ones are skipped.
			foreach (var beacon in beacons.Where(i => i.HasUsblSensor))
			{
				if (!string.IsNullOrWhiteSpace(beacon.UsblSensor.Code) && !dictionary.ContainsKey(beacon.UsblSensor.Code))
				{
					dictionary.Add(beacon.UsblSensor.Code, beacon);
				}
				if (!string.IsNullOrWhiteSpace(beacon.UsblSensor.Alias) && !dictionary.ContainsKey(beacon.UsblSensor.Alias))
				{
					dictionary.Add(beacon.UsblSensor.Alias, beacon);
				}
			}

			// A new dictionary is built and swapped in whole, so readers never see a half-filled
			// map.
			_usblSensors = dictionary;
		}

        public IUsblSensor FindUsblSensor(string code)
        {
            Beacon beacon;
            // TryGetValue throws on a null code.
            if (_usblSensors.TryGetValue(code, out beacon))
            {
                return beacon.UsblSensor;
            }

            // Once the config has loaded, auto-creation stops at 100 beacons and unknown codes get
            // null.
            if (_configLoaded && beacons.Count >= 100)
            {
                return null;
            }

            // Unknown codes get a generic USBL beacon named e.g. "Auto-B21"; once the config has
            // loaded, Add saves it at once.
            beacon = new GenericUsblBeacon(Guid.NewGuid()) { Channel = code, Name = "Auto-" + code };
			if (_configLoaded)
			{
				Add(beacon);
			}
			else
			{
				DoAdd(beacon);
			}

            return beacon.UsblSensor;
        }

		public Beacon FindBeacon(XElement element)
		{
			// Throws if the element has no valid Id attribute.
			return Beacons.FirstOrDefault(i => i.Id == Beacon.IdFromIdXElement(element));
		}

		#endregion
	}
}
