/*
 * Stands for one guidance route of a pipeline, picked out by its unique name. A single picked
 * coordinate opens the route station tool for that route and point. Lists of coordinates are
 * always rejected.
 */
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.NavViewCore.Routes;
using ElleVo.NavViewCore.Routes.ViewModels;

namespace ElleVo.Pipelines.Models
{
    internal class PipelineRouteAcceptCoordinates : IAcceptCoordinates
    {
        private readonly Pipeline pipeline;
        private readonly UniqueName guidanceRouteUniqueId;

        public PipelineRouteAcceptCoordinates(Pipeline pipeline, UniqueName guidanceRouteUniqueId)
        {
            this.pipeline = pipeline;
            this.guidanceRouteUniqueId = guidanceRouteUniqueId;

            Children = null;
        }

        /// <summary>
        /// A null pipeline name becomes empty in the concatenation, so a route named R gives " (R)
        /// - Calc".
        /// </summary>
        public string DisplayName => pipeline.Name + " (" + guidanceRouteUniqueId.Name + ") - Calc";

        public Pipeline Pipeline => pipeline;

        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        public bool CanProcess(Projected2D coordinate)
        {
            return true; // let user pick a station on the route
        }

        /// <summary>
        /// The route is passed by the Id of the unique name, together with the raw projected
        /// coordinate, and the tool opens as a window.
        /// </summary>
        public void Process(Projected2D coordinate)
        {
            var vm = RouteStationToolViewModel.Create();
            vm.SetRouteAndCoordinate(guidanceRouteUniqueId.Id, coordinate);
            DialogHelper.ShowWindow(vm);
        }

        public bool CanProcess(IList<Projected2D> coordinates)
        {
            return false;
        }

        public void Process(IList<Projected2D> coordinates)
        {
            
        }
        
        public void Dispose()
        {
        }
    }
}
