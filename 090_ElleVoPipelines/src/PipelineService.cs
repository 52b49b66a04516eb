/*
 * Holds the working set of pipelines in a lock-guarded list and keeps it in step with
 * Pipelines.xml in the local working project folder. Load clears the list and rebuilds it from the
 * file through HandleAdd, which does not save. The public Add and Remove change the list and then
 * rewrite the whole file. Any change on a pipeline or on its graphics objects saves the file and
 * raises ConfigChanged. PipelineAdded and PipelineRemoved report each change to the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Pipelines.Models;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.DTM;
using Caliburn.Micro;

namespace ElleVo.Pipelines
{
	[Export(typeof (IPipelineService))]
	public class PipelineService : IPipelineService, IPipelineProvider, IUniqueName
	{
		#region Private Members
		private const string DefaultFilename = "Pipelines.xml";
		public static System.Guid PipelineServiceId = new System.Guid("{7EDAD463-A079-45CC-A93F-7840B22C7AC5}");

		private readonly object syncLock;
		private readonly List<Pipeline> pipelines;

		/// <summary>
		/// The DTM service is resolved from the IoC container on the first HandleAdd, not at
		/// construction, and the result is then cached.
		/// </summary>
		private readonly Lazy<IDtmService> dtmProvider = new Lazy<IDtmService>(() => IoC.Get<IDtmService>());

		#endregion

		#region Constructors

		PipelineService()
		{
			syncLock = new object();
			pipelines = new List<Pipeline>();
		}

		#endregion

		private string ConfigFilePath
		{
			get { return Path.Combine(Config.LocalWorkingProjectFolder, DefaultFilename); }
		}

		/// <summary>
		/// Writes the whole list each time; a failure is only traced, so callers are not told that
		/// the save failed.
		/// </summary>
		private void SaveConfig(string filePath = null)
		{
			filePath = filePath ?? ConfigFilePath;

			try
			{
				XDocumentHelper.SaveDocument(filePath, new XComment("4D Nav Pipelines"), ToXElement("Pipelines"));
			}
			catch (Exception e)
			{
				Trace.WriteLine(string.Format("Failed to save pipelines file: {0}", e.Message));
			}
		}

		private void LoadConfig(string filePath = null)
		{
			filePath = filePath ?? ConfigFilePath;

			try
			{
				XDocumentHelper.LoadDocument(filePath, "Pipelines", FromXElement);
			}
			catch (Exception e)
			{
				Trace.WriteLine(string.Format("Failed to load pipelines file: {0}", e.Message));
			}
		}

		private XElement ToXElement(XName name)
		{
			// The root always carries Version 1.0; with no pipelines it has no child elements.
			var xElement = new XElement(name, new XAttribute("Version", "1.0"));
			if (pipelines.Any())
			{
				pipelines.ForEach(i => xElement.Add(i.ToXElement("Pipeline")));
			}
			return xElement;
		}

		/// <summary>
		/// Adds through HandleAdd rather than Add, so loading does not rewrite the file while it is
		/// being read.
		/// </summary>
		private void FromXElement(XElement element)
		{
			if (element == null) return;

			foreach (var el in element.Elements("Pipeline"))
			{
				// Each Pipeline element is parsed in its own try block, so a bad entry is traced
				// and skipped and the remaining entries still load.
				try
				{
					var pipeline = Pipeline.Create(el);
					if (pipeline != null)
					{
						HandleAdd(pipeline);
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine(string.Format("Failed to load pipeline: {0}", e.Message));
				}
			}
		}

		#region IPipelineService Implementation

		public void Load()
		{
			// Clearing first stops a reload from duplicating entries; it raises PipelineRemoved
			// for each pipeline already held.
			Clear();
			LoadConfig(ConfigFilePath);
		}

		public void Unload()
		{
			Clear();
		}

		public Guid Id
		{
			get { return PipelineServiceId; }
		}

		public string Name
		{
			get { return LocalizedResources.Strings.Pipelines; }
		}

		public string Description
		{
			get { return LocalizedResources.Strings.Pipelines; }
		}

		public IList<Pipeline> Pipelines
		{
			get
			{
				lock (syncLock)
				{
					// Returns an array snapshot taken under the lock; it is fixed-size, so Add or
					// Remove on it throws NotSupportedException, and changing it does not change
					// the service.
					return pipelines.ToArray();
				}
			}
		}

		/// <summary>
		/// Any of these four events triggers a full save, and RemoveEventHandlers must detach
		/// exactly the same set.
		/// </summary>
		private void AddEventHandlers(Pipeline pipeline)
		{
			pipeline.Changed += OnPipelineChanged;
			pipeline.Graphics.Changed += OnPipelineChanged;
			pipeline.Graphics3D.Changed += OnPipelineChanged;
			pipeline.OverageGraphics.Changed += OnPipelineChanged;
		}

		private void RemoveEventHandlers(Pipeline pipeline)
		{
			pipeline.Changed -= OnPipelineChanged;
			pipeline.Graphics.Changed -= OnPipelineChanged;
			pipeline.Graphics3D.Changed -= OnPipelineChanged;
			pipeline.OverageGraphics.Changed -= OnPipelineChanged;
		}

		/// <summary>
		/// Returns false only for null; it does not check for duplicates, so adding one instance
		/// twice lists it twice and subscribes its handlers twice.
		/// </summary>
		private bool HandleAdd(Pipeline pipeline)
		{
			if (pipeline != null)
			{
				if (dtmProvider.Value != null)
				{
					pipeline.WithProfileCreator(dtmProvider.Value);
				}

				lock (syncLock)
				{
					pipelines.Add(pipeline);
				}

				// Handlers are attached and PipelineAdded is raised after the lock is released, so
				// subscribers do not run while holding it.
				AddEventHandlers(pipeline);
				NotifyPipelineAdded(pipeline);
				return true;
			}

			return false;
		}
		
		public void Add(Pipeline pipeline)
		{
			if (HandleAdd(pipeline))
			{
				SaveConfig(null);
			}
		}

		private bool HandleRemove(Pipeline pipeline)
		{
			if (pipeline != null)
			{
				// Handlers are detached first, so later changes to the removed pipeline no longer
				// save the file.
				RemoveEventHandlers(pipeline);

				lock (syncLock)
				{
					// If the pipeline is not in the list this removes nothing, but PipelineRemoved
					// is still raised and true is returned.
					pipelines.Remove(pipeline);
				}

				NotifyPipelineRemoved(pipeline);
				return true;
			}

			return false;
		}

		public void Remove(Pipeline pipeline)
		{
			if (HandleRemove(pipeline))
			{
				SaveConfig(null);
			}
		}

		private void Clear()
		{
			if (!pipelines.Any()) return;

			try
			{
				// The loop runs over a copy because HandleRemove changes the list; the new list
				// made here is replaced at once.
				var pipelinesCopy = new List<Pipeline>();
				lock (syncLock)
				{
					pipelinesCopy = pipelines.ToList();
				}

				// The empty catch means an exception from a PipelineRemoved subscriber ends the
				// loop, and the pipelines not yet reached stay in the list.
				pipelinesCopy.ForEach(l => HandleRemove(l));
			}
			catch { }
		}

		public event EventHandler<EventArgs<Pipeline>> PipelineAdded;

		public event EventHandler<EventArgs<Pipeline>> PipelineRemoved;

		private void NotifyPipelineAdded(Pipeline pipeline)
		{
			// The delegate is copied to a local so that an unsubscribe between the null check and
			// the call cannot leave a null handler.
			var handler = PipelineAdded;
			if (handler != null)
				handler(this, new EventArgs<Pipeline>(pipeline));
		}

		private void NotifyPipelineRemoved(Pipeline pipeline)
		{
			var handler = PipelineRemoved;
			if (handler != null)
				handler(this, new EventArgs<Pipeline>(pipeline));
		}

		public event EventHandler<System.EventArgs> ConfigChanged;

		private void NotifyConfigChanged()
		{
			var handler = ConfigChanged;
			// Subscriber exceptions are traced and swallowed here, whereas exceptions from
			// PipelineAdded and PipelineRemoved subscribers reach the caller.
			try
			{
				if (handler != null)
					handler(this, System.EventArgs.Empty);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.Write(ex.Message);
			}
		}

		private void OnPipelineChanged(object sender, System.EventArgs e)
		{
			// The file is saved before ConfigChanged is raised, so subscribers run after the write
			// has been attempted.
			SaveConfig();
			NotifyConfigChanged();
		}
		#endregion
	}
}
