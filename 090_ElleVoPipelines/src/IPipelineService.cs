using System;
using System.Collections.Generic;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Pipelines.Models;

namespace ElleVo.Pipelines
{
	/// <summary>
	/// Read side of the pipelines, as the route provider offers them.
	/// </summary>
	public interface IPipelineProvider
	{
		/// <summary>
		/// A snapshot of the pipelines; changes to it do not reach the service.
		/// </summary>
		IList<Pipeline> Pipelines { get; }
	}

	/// <summary>
	/// Exposes the project's pipelines to the application: loading with the project, adding and
	/// removing, and the events raised as pipelines come, go and change.
	/// </summary>
	public interface IPipelineService : IUniqueName
	{
		void Load();

		/// <summary>
		/// A snapshot of the pipelines; changes to it do not reach the service.
		/// </summary>
		IList<Pipeline> Pipelines { get; }

		/// <summary>
		/// Adds the pipeline and saves the pipelines file.
		/// </summary>
		void Add(Pipeline pipeline);

		/// <summary>
		/// Removes the pipeline and saves the pipelines file.
		/// </summary>
		void Remove(Pipeline pipeline);

		event EventHandler<EventArgs<Pipeline>> PipelineAdded;

		event EventHandler<EventArgs<Pipeline>> PipelineRemoved;

		/// <summary>
		/// Raised after a pipeline or its graphics changed and the file was saved.
		/// </summary>
		event EventHandler<EventArgs> ConfigChanged;
	}
}
