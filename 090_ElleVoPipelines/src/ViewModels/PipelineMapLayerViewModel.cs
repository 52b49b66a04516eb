/*
 * Holds one pipeline on the map as a main entity layer, plus an overage entity layer that exists
 * only while Pipeline.Overages is non-null. The overage layer's id is derived from the pipeline id
 * and "Overage" through GuidUtility.Create, so the same id is found again on every check. Each
 * pipeline change renames the layer if needed and then adds or removes the overage layer to match.
 * The layer serializes under the name "Pipeline".
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Pipelines.Models;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelineMapLayerViewModel : MapLayerViewModel
    {
        internal const string SerializationName = "Pipeline";

        public PipelineMapLayerViewModel(Pipeline pipeline, MapLayer layer)
            : base(layer)
        {
            Pipeline = pipeline;
            Pipeline.Changed += OnPipelineChanged;

            AddPipelineEntity(pipeline);
            if (pipeline.Overages != null)
            {
                AddPipelineOverageEntity(pipeline);
            }
        }

        [Browsable(false)]
        public Pipeline Pipeline { get; }

        private void OnPipelineChanged(object sender, EventArgs e)
        {
            currentDispatcher.InvokeIfRequired(() =>
            {
                if (Pipeline.Name != MapLayer.Name)
                {
                    MapLayer.LayerName = Pipeline.Name;
                }

                MapLayer.Render();
            }, DispatcherPriority.Background);

            // The overage check runs at once on the calling thread, not in the dispatcher-queued
            // block above.
            if (Pipeline.Overages == null)
            {
                RemovePipelineOverageEntity(Pipeline);
                return;
            }

            // Any exception from the lookup or the add is discarded, and the handler returns.
            try
            {
                // Derived exactly as in AddPipelineOverageEntity, so an existing overage layer is
                // found and not added twice.
                Guid overageID = GuidUtility.Create(Pipeline.Id, "Overage");

                var overageViewModel = mapEntityLayerViewModels.FirstOrDefault(i => i.Id == overageID);
                if (overageViewModel == null)
                {
                    AddPipelineOverageEntity(Pipeline);
                }
            }
            catch { }
        }

        private void AddPipelineEntity(Pipeline pipeline, XElement pipelinesXElement = null)
        {
            MapEntityLayer entityLayer = CreateEntityLayer(pipeline.Name, pipeline.Id);
            // Makes the entity layer receive the mouse events that PipelineEntityLayerViewModel
            // handles.
            entityLayer.IsHitTestVisible = true;

            AddMapEntityLayerViewModel(new PipelineEntityLayerViewModel(pipeline, entityLayer));
        }

        private void AddPipelineOverageEntity(Pipeline pipeline)
        {
            // Invoke is synchronous, so the overage layer exists by the time this call returns.
            currentDispatcher.Invoke(() =>
            {
                MapEntityLayer overageEntityLayer = CreateEntityLayer(pipeline.Name + " Overage", GuidUtility.Create(pipeline.Id, "Overage"));
                AddMapEntityLayerViewModel(new PipelineOverageEntityLayerViewModel(pipeline, overageEntityLayer));
            });
        }

        private void RemovePipelineOverageEntity(Pipeline pipeline)
        {
            Guid overageID = GuidUtility.Create(pipeline.Id, "Overage");
            var overageViewModel = mapEntityLayerViewModels.FirstOrDefault(i => i.Id == overageID);
            if (overageViewModel != null)
            {
                // The entity layer is taken off the map layer before its view model is removed.
                MapLayer.RemoveLayer(overageViewModel.EntityLayer, true);
                RemoveMapEntityLayerViewModel(overageViewModel);
            }
        }

        public override void Dispose()
        {
            Pipeline.Changed -= OnPipelineChanged;

            base.Dispose();
        }

        public override XName XName => SerializationName;

    }
}
