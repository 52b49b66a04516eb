/*
 * Exposes every pipeline held by the pipeline service to the route system as a route, and
 * identifies this provider by a fixed Guid and the localized Pipelines name.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ElleVo.NavViewCore.Routes;
using ElleVo.Common.Interfaces;

namespace ElleVo.Pipelines
{
	/// <summary>
	/// MEF builds this through the importing constructor, passing in the exported pipeline service.
	/// </summary>
	[Export(typeof (IRouteProvider))]
	public class PipelineRouteRouteProvider : IRouteProvider, IUniqueName
	{
		#region Private Members

		private IPipelineService pipelineService;
		private static System.Guid UniqueId = new System.Guid("B8721C6D-E9FC-4D50-975B-C36CADA07B76");

		#endregion

		#region Constructors

		[ImportingConstructor]
		PipelineRouteRouteProvider(IPipelineService pipelineService)
		{
			this.pipelineService = pipelineService;
		}

		#endregion

		#region IRouteProvider Implementation

		public IEnumerable<Route> Routes
		{
			// Relies on the injected service also implementing IPipelineProvider; Cast<Route>
			// throws InvalidCastException during enumeration if an item is not a Route.
			get { return ((IPipelineProvider)pipelineService).Pipelines.Cast<Route>(); }
		}

		#endregion

		#region IUniqueName Implementation

		public System.Guid Id
		{
			get { return UniqueId; }
		}

		public string Name
		{
			get { return LocalizedResources.Strings.Pipelines; }
		}

		public string Description
		{
			get { return string.Empty; }
		}

		#endregion
	}
}
