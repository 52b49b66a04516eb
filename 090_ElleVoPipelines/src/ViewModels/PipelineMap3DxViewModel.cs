/*
 * Wraps one Pipeline and its DataLayer for the parent PipelinesMap3DxViewModel, forwarding both
 * the pipeline's Changed and ProfileChanged events to the parent's HandlePipelineChange. Dispose
 * detaches both handlers, then disposes and clears the layer.
 */
using ElleVo.Maps3DX.MapLayers;
using ElleVo.NavViewCore.Routes;
using ElleVo.Pipelines.Models;
using System;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelineMap3DxViewModel : IDisposable
    {
        private bool isDisposed;

        public PipelineMap3DxViewModel(PipelinesMap3DxViewModel pipelinesModel, DataLayer pipelineLayer, Pipeline pipeline)
        {
            this.PipelinesModel = pipelinesModel;
            this.PipelineLayer = pipelineLayer;
            this.Pipeline = pipeline;
            // Name is copied once from the pipeline here, so a later rename of the pipeline shows
            // up only if Name is set again.
            this.Name = pipeline.Name;
            // These subscriptions keep this wrapper reachable from the pipeline until Dispose
            // removes them.
            this.Pipeline.Changed += this.OnPipelineChanged;
            this.Pipeline.ProfileChanged += this.OnProfileChanged;
        }

        private void OnProfileChanged(object sender, RouteProfile e)
        {
            // The handler uses sender rather than this.Pipeline, and ignores any event whose
            // sender is not a Pipeline.
            Pipeline pipeline = sender as Pipeline;
            if (pipeline is null)
            {
                return;
            }
            this.PipelinesModel.HandlePipelineChange(pipeline);
        }

        public PipelinesMap3DxViewModel PipelinesModel { get; }

        public Pipeline Pipeline { get; }

        public DataLayer PipelineLayer { get; private set; }

        public string Name { get; set; }

        private void OnPipelineChanged(object sender, EventArgs e)
        {
            Pipeline pipeline = sender as Pipeline;
            if (pipeline is null)
            {
                return;
            }
            this.PipelinesModel.HandlePipelineChange(pipeline);
        }

        public void Dispose()
        {
            // The flag makes Dispose idempotent: a second call returns before touching the events
            // or the already-cleared layer.
            if (this.isDisposed) return;
            this.isDisposed = true;
            this.Pipeline.Changed -= this.OnPipelineChanged;
            this.Pipeline.ProfileChanged -= this.OnProfileChanged;
            this.PipelineLayer?.Dispose();
            this.PipelineLayer = null;
        }
    }
}
