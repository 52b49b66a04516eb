/*
 * Shows an existing pipeline as a parent entry whose children are its route entries. It never
 * processes coordinates itself. The constructor always adds a forward and a reverse route, and
 * adds a forward and reverse overage pair when the pipeline has overages. It then subscribes to
 * the pipeline's Changed event, which keeps the overage pair in step as overages appear or
 * disappear. Dispose must be called to detach that handler.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.Pipelines.Models
{
    internal class PipelineAcceptCoordinates : IAcceptCoordinates
    {
        private readonly Pipeline pipeline;
        private readonly List<IAcceptCoordinates> children;

        /// <summary>
        /// These two are always created and cleared together, so both are null exactly when the
        /// pipeline currently has no overage children.
        /// </summary>
        private PipelineRouteAcceptCoordinates overageFwd = null, overageRev = null;

        public PipelineAcceptCoordinates(Pipeline pipeline)
        {
            this.pipeline = pipeline;

            children = new List<IAcceptCoordinates>();
            // The second flag of CreateUniqueName selects forward (false) or reverse (true). The
            // third flag marks overage routes, so these two entries are the plain routes.
            children.Add(new PipelineRouteAcceptCoordinates(pipeline, GuidanceRouteObject.CreateUniqueName(pipeline.Id, false, false)));
            children.Add(new PipelineRouteAcceptCoordinates(pipeline, GuidanceRouteObject.CreateUniqueName(pipeline.Id, true, false)));

            // overages?
            if (pipeline.HasOverages())
            {
                overageFwd = new PipelineRouteAcceptCoordinates(pipeline, GuidanceRouteObject.CreateUniqueName(pipeline.Id, false, true));
                children.Add(overageFwd);
                overageRev = new PipelineRouteAcceptCoordinates(pipeline, GuidanceRouteObject.CreateUniqueName(pipeline.Id, true, true));
                children.Add(overageRev);
            }

            // The event keeps this object reachable from the pipeline until Dispose unsubscribes
            // it.
            pipeline.Changed += OnPipelineChanged;
        }

        /// <summary>
        /// Adds the overage pair only if it is missing, so repeated Changed events do not add
        /// duplicates. When overages vanish, it removes whichever overage entries exist and clears
        /// the fields.
        /// </summary>
        private void OnPipelineChanged(object sender, EventArgs e)
        {
            // if had overages but not anymore, must remove them
            if (pipeline.HasOverages())
            {
                // Checking only overageFwd is enough here, because overageRev is always set
                // alongside it.
                if (overageFwd == null)
                {
                    overageFwd = new PipelineRouteAcceptCoordinates(pipeline, GuidanceRouteObject.CreateUniqueName(pipeline.Id, false, true));
                    children.Add(overageFwd);
                    overageRev = new PipelineRouteAcceptCoordinates(pipeline, GuidanceRouteObject.CreateUniqueName(pipeline.Id, true, true));
                    children.Add(overageRev);
                }
            }
            else
            {
                if (overageFwd != null)
                {
                    children.Remove(overageFwd);
                    overageFwd = null;
                }
                if (overageRev != null)
                {
                    children.Remove(overageRev);
                    overageRev = null;
                }
            }
        }

        public string DisplayName => (pipeline.Name ?? "");

        public Pipeline Pipeline => pipeline;

        /// <summary>
        /// The live list is returned, so callers see children added or removed by later Changed
        /// events.
        /// </summary>
        public IReadOnlyList<IAcceptCoordinates> Children => children;

        public bool CanProcess(Projected2D coordinate)
        {
            return false;
        }

        public void Process(Projected2D coordinate)
        {
            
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
            pipeline.Changed -= OnPipelineChanged;
        }
    }
}
