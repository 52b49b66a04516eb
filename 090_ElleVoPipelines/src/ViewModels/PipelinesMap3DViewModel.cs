/*
 * Shows one pipeline service's pipelines on a single 3D map. It creates a "Pipelines" layer and
 * holds one PipelineMap3DViewModel on it for each pipeline whose 3D graphics are visible. It
 * listens to the service's added and removed events and to each pipeline's Changed event, so
 * toggling 3D visibility creates or disposes that pipeline's model. Dispose unsubscribes from the
 * service's current pipelines, disposes their models, and then detaches from the service.
 */
using Caliburn.Micro;
using ElleVo.Common.Events;
using ElleVo.Maps3D.ViewModels;
using ElleVo.Pipelines.Models;
using ElleVo.Maps3D.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelinesMap3DViewModel: IDisposable
    {
        private IPipelineService pipelineService;
        private List<PipelineMap3DViewModel> vmList;
        private LayerControl pipelineLayer;

        public PipelinesMap3DViewModel(Map3D map3D, IPipelineService pipelineService)
        {
            this.Map3D = map3D;
            // Assigning through the property subscribes to the service's added and removed events.
            this.PipelineService = pipelineService;
            vmList = new List<PipelineMap3DViewModel>();

            AddLayers();
        }

        private IPipelineService PipelineService
        {
            get => pipelineService;

            set
            {
                // Unhooks the old service before hooking the new one. Assigning the same service
                // does nothing.
                if (pipelineService != value)
                {
                    if (pipelineService != null)
                    {
                        pipelineService.PipelineAdded -= OnPipelineAdded;
                        pipelineService.PipelineRemoved -= OnPipelineRemoved;
                    }

                    pipelineService = value;

                    if (pipelineService != null)
                    {
                        pipelineService.PipelineAdded += OnPipelineAdded;
                        pipelineService.PipelineRemoved += OnPipelineRemoved;
                    }
                }
            }
        }

        public Map3D Map3D { get; private set; }

        #region Configuration

        private void AddLayers()
        {
            try
            {                
                // If CreateLayer throws, pipelineLayer stays null and no pipelines are loaded.
                // Later calls to LoadPipeline then add nothing.
                pipelineLayer = Map3D.CreateLayer("Pipelines");
                LoadPipelines();
            }
            catch { }
        }

        private bool LoadPipelines()
        {
            // Models are created in name order. Changed is subscribed even for hidden pipelines so
            // that they can appear later.
            foreach (var pipeline in pipelineService.Pipelines.OrderBy(s => s.Name))
            {
                pipeline.Changed += OnPipelineChanged;
                LoadPipeline(pipeline);
            }

            return true;
        }

        private void OnPipelineChanged(object sender, EventArgs e)
        {
            if (sender is Pipeline pl)
            {
                var pm = vmList.FirstOrDefault(s => s.Pipeline == pl);

                // A hidden pipeline with a model is removed, and a visible pipeline without one is
                // loaded. Other cases change nothing. This lookup matches by reference, but
                // RemovePipeline matches by Id.
                if (!pl.Graphics3D.IsVisible && pm != null)
                    RemovePipeline(pl);

                if (pl.Graphics3D.IsVisible && pm == null)
                    LoadPipeline(pl);
            }
        }

        private bool UnloadPipelines()
        {
            // Only pipelines still in the service are unsubscribed and removed here.
            foreach (var pipeline in pipelineService.Pipelines)
            {
                pipeline.Changed -= OnPipelineChanged;
                RemovePipeline(pipeline);
            }

            return true;
        }

        private void LoadPipeline(Pipeline pipeline)
        {
            if (pipelineLayer != null)
            {
                try
                {
                    // Hidden pipelines get no model. Exceptions from building a model are
                    // swallowed.
                    if (pipeline.Graphics3D.IsVisible)
                        vmList.Add(new PipelineMap3DViewModel(pipelineLayer, pipeline));
                }
                catch { }
            }
        }

        private void RemovePipeline(Pipeline pipeline)
        {
            // Only the first model with a matching Id is disposed and removed.
            var vm = vmList.FirstOrDefault(i => i.Id == pipeline.Id);

            if (vm != null)
            {
                vm.Dispose();
                vmList.Remove(vm);
            }
        }

        private void OnPipelineRemoved(object sender, EventArgs<Pipeline> e)
        {
            // Unsubscribes before removing, so the removed pipeline's later changes cannot reload
            // it.
            e.Value.Changed -= OnPipelineChanged;

            RemovePipeline(e.Value);
        }

        private void OnPipelineAdded(object sender, EventArgs<Pipeline> e)
        {
            e.Value.Changed += OnPipelineChanged;

            LoadPipeline(e.Value);
        }

        #endregion

        public void Dispose()
        {
            UnloadPipelines();

            // Setting null unsubscribes from the service's added and removed events.
            PipelineService = null;
        }
    }
}
