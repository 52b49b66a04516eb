using System;
using System.Collections.Generic;
using ElleVo.Common.Events;
using ElleVo.Pipelines.Models;

namespace ElleVo.Pipelines
{
	/// <summary>
	/// Keeps the project's pipe tallies: the pipe joints laid along a pipeline, each ending in a
	/// weld.
	/// </summary>
	public interface IPipeTallyService
	{
		/// <summary>
		/// Reads the tallies of the working project; called after the pipelines are loaded.
		/// </summary>
		void Load();

		/// <summary>
		/// Called once every module is loaded; the tallies' stations and positions are worked out
		/// then, against their pipelines.
		/// </summary>
		void OnLoaded();

		/// <summary>
		/// A snapshot of the tallies; changes to it do not reach the service.
		/// </summary>
		IList<PipeTally> PipeTallies { get; }

		void Add(PipeTally pipeTally);

		void Remove(PipeTally pipeTally);

		event EventHandler<EventArgs<PipeTally>> PipeTallyAdded;

		event EventHandler<EventArgs<PipeTally>> PipeTallyRemoved;
	}
}
