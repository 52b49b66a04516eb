/*
 * Builds a "Pipelines" guidance group holding one GuidanceRouteObject child per pipeline known to
 * the pipeline service. The constructor seeds the children from the current pipelines and then
 * registers the group with the IGuidanceObjectService resolved through IoC. After that,
 * PipelineAdded and PipelineRemoved events, hooked through the PipelineService setter, keep the
 * children in step. Disposal unregisters the group from that service and sets the property to
 * null, which detaches those handlers.
 */
using ElleVo.Common.Events;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.Pipelines.Models;
using Caliburn.Micro;
using System;
using System.Diagnostics;
using System.Linq;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelinesGuidanceViewModel : GuidanceObject
    {
        private IPipelineService pipelineService;

        public PipelinesGuidanceViewModel(IPipelineService pipelineService) : base("Pipelines")
        {
            // Assigning through the property, not the field, is what subscribes to PipelineAdded
            // and PipelineRemoved.
            this.PipelineService = pipelineService;

            foreach (Pipeline pipeline in pipelineService.Pipelines)
                OnAddPipeline(pipeline);

            IoC.Get<IGuidanceObjectService>().AddItem(this);
        }

        #region Properties

        private IPipelineService PipelineService
        {
            get => this.pipelineService;
            set
            {
                // Assigning the same service again does nothing, so handlers are never attached
                // twice; assigning null only unsubscribes from the old service.
                if (this.pipelineService != value)
                {
                    if (this.pipelineService != null)
                    {
                        this.pipelineService.PipelineAdded -= this.OnPipelineAdded;
                        this.pipelineService.PipelineRemoved -= this.OnPipelineRemoved;
                    }

                    this.pipelineService = value;

                    if (this.pipelineService != null)
                    {
                        this.pipelineService.PipelineAdded += this.OnPipelineAdded;
                        this.pipelineService.PipelineRemoved += this.OnPipelineRemoved;
                    }
                }
            }
        }

        #endregion

        #region Event Handlers

        private void OnPipelineAdded(object sender, EventArgs<Pipeline> e)
        {
            OnAddPipeline(e.Value);
        }

        private void OnPipelineRemoved(object sender, EventArgs<Pipeline> e)
        {
            OnRemovePipeline(e.Value);
        }

        #endregion

        #region Public/Protected Functions

        private void OnAddPipeline(Pipeline pipeline)
        {
            // A failure while building the child for one pipeline is traced and swallowed. That
            // pipeline then has no guidance entry, while the others still get theirs.
            try
            {
                this.AddChild(new GuidanceRouteObject(pipeline));
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error adding pipeline guidance for " + pipeline.Name + ": " + ex.Message);
            }
        }

        private void OnRemovePipeline(Pipeline pipeline)
        {
            // Children are matched on Id against the pipeline's Id. If none matches, nothing is
            // removed; a match is removed from the group first and then disposed.
            var item = this.Children.FirstOrDefault(i => i.Id == pipeline.Id);
            if (item != null)
            {
                this.RemoveChild(item);
                item.Dispose();
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            IoC.Get<IGuidanceObjectService>().RemoveItem(this);

            // Setting null runs the setter's unsubscribe branch, leaving no handlers on the
            // service.
            PipelineService = null;
        }

        #endregion
    }
}
