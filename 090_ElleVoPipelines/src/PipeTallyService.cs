using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Pipelines.Models;

namespace ElleVo.Pipelines
{
	/// <summary>
	/// Keeps the project's pipe tallies in memory and writes them to a file in the working project
	/// folder after every add, remove or change, as the pipeline service does for pipelines.
	/// </summary>
	[Export(typeof(IPipeTallyService))]
	public class PipeTallyService : IPipeTallyService
	{
		#region Private Members

		private const string DefaultFilename = "PipeTallies.xml";

		/// <summary>
		/// Guards the list only; events are raised and the file is saved outside the lock.
		/// </summary>
		private readonly object syncLock = new object();
		private readonly List<PipeTally> pipeTallies = new List<PipeTally>();
		private readonly IPipelineService pipelineService;

		#endregion

		#region Constructors

		[ImportingConstructor]
		PipeTallyService(IPipelineService pipelineService)
		{
			this.pipelineService = pipelineService;
		}

		#endregion

		private string ConfigFilePath
		{
			get { return Path.Combine(Config.LocalWorkingProjectFolder, DefaultFilename); }
		}

		/// <summary>
		/// Save and load failures are traced and swallowed, so callers never see an I/O or XML
		/// error.
		/// </summary>
		private void SaveConfig()
		{
			try
			{
				XDocumentHelper.SaveDocument(ConfigFilePath, new XComment("4D Nav Pipe Tallies"), ToXElement("PipeTallies"));
			}
			catch (Exception e)
			{
				Trace.WriteLine(string.Format("Failed to save pipe tallies file: {0}", e.Message));
			}
		}

		private void LoadConfig()
		{
			try
			{
				XDocumentHelper.LoadDocument(ConfigFilePath, "PipeTallies", FromXElement);
			}
			catch (Exception e)
			{
				Trace.WriteLine(string.Format("Failed to load pipe tallies file: {0}", e.Message));
			}
		}

		private XElement ToXElement(XName name)
		{
			var xElement = new XElement(name, new XAttribute("Version", "1.0"));
			foreach (var tally in PipeTallies)
			{
				xElement.Add(tally.ToXElement("PipeTally"));
			}
			return xElement;
		}

		/// <summary>
		/// Each tally is read on its own, so one bad entry is traced and skipped without losing the
		/// rest. Tallies find their pipelines among those already loaded.
		/// </summary>
		private void FromXElement(XElement element)
		{
			if (element == null) return;

			var pipelines = pipelineService?.Pipelines;
			foreach (var el in element.Elements("PipeTally"))
			{
				try
				{
					HandleAdd(PipeTally.Create(el, pipelines));
				}
				catch (Exception e)
				{
					Trace.WriteLine(string.Format("Failed to load pipe tally: {0}", e.Message));
				}
			}
		}

		#region IPipeTallyService Implementation

		/// <summary>
		/// Clearing first raises a removal for each old tally, so listeners never hold tallies from
		/// a previous project.
		/// </summary>
		public void Load()
		{
			Clear();
			LoadConfig();
		}

		/// <summary>
		/// Works out every tally's stations and positions now that the pipelines and the working
		/// CRS are in place, and tells the maps.
		/// </summary>
		public void OnLoaded()
		{
			foreach (var tally in PipeTallies)
			{
				try
				{
					tally.CalculateSections();
					tally.NotifyConfigChanged();
				}
				catch (Exception e)
				{
					Trace.WriteLine(string.Format("Failed to calculate pipe tally {0}: {1}", tally.Name, e.Message));
				}
			}
		}

		public IList<PipeTally> PipeTallies
		{
			get
			{
				lock (syncLock)
				{
					return pipeTallies.ToArray();
				}
			}
		}

		public void Add(PipeTally pipeTally)
		{
			if (HandleAdd(pipeTally))
			{
				SaveConfig();
			}
		}

		public void Remove(PipeTally pipeTally)
		{
			if (HandleRemove(pipeTally))
			{
				SaveConfig();
			}
		}

		public event EventHandler<EventArgs<PipeTally>> PipeTallyAdded;

		public event EventHandler<EventArgs<PipeTally>> PipeTallyRemoved;

		#endregion

		private bool HandleAdd(PipeTally pipeTally)
		{
			if (pipeTally == null) return false;

			lock (syncLock)
			{
				pipeTallies.Add(pipeTally);
			}

			pipeTally.ConfigChanged += OnPipeTallyChanged;
			pipeTally.Graphics.Changed += OnPipeTallyChanged;
			PipeTallyAdded?.Invoke(this, new EventArgs<PipeTally>(pipeTally));
			return true;
		}

		private bool HandleRemove(PipeTally pipeTally)
		{
			if (pipeTally == null) return false;

			pipeTally.ConfigChanged -= OnPipeTallyChanged;
			pipeTally.Graphics.Changed -= OnPipeTallyChanged;

			lock (syncLock)
			{
				pipeTallies.Remove(pipeTally);
			}

			PipeTallyRemoved?.Invoke(this, new EventArgs<PipeTally>(pipeTally));
			return true;
		}

		private void Clear()
		{
			foreach (var tally in PipeTallies)
			{
				HandleRemove(tally);
			}
		}

		private void OnPipeTallyChanged(object sender, EventArgs e)
		{
			SaveConfig();
		}
	}
}
