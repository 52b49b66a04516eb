/*
 * An Explorer entry for one pipeline. It shows the pipeline's name with a pipeline icon and
 * supplies a factory that builds a PipelineViewModel with Close and Clear buttons. It listens to
 * the pipeline's Changed event to keep the display name matched to the pipeline's name, and it
 * drops that subscription on dispose.
 */
using ElleVo.Pipelines.Models;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Common.ViewModel;
using ElleVo.ResourceLibrary.Fonts;
using System;
using System.ComponentModel;

namespace ElleVo.Pipelines.ViewModels
{
    /// <summary>
    /// View model for a selectable pipeline in the Explorer view.
    /// </summary>
    internal class PipelineExplorerItem : ExplorerItem
    {
        private Pipeline pipeline;

        public PipelineExplorerItem(Pipeline pipeline)
            : base(
                  pipeline.Name,
                  () => new PipelineViewModel(pipeline, DialogButtons.CloseClear),
                  null)
        {
            Pipeline = pipeline;
            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.PipelineCursor);
        }

        public Pipeline Pipeline
        {
            get => pipeline;

            set
            {
                // Moves the Changed subscription from the old pipeline to the new one. Assigning
                // the same instance does nothing.
                if (pipeline != value)
                {
                    if (pipeline != null)
                        pipeline.Changed -= OnPipelineChanged;

                    pipeline = value;

                    if (pipeline != null)
                        pipeline.Changed += OnPipelineChanged;
                }
            }
        }

        private void OnPipelineChanged(object sender, EventArgs e)
        {
            // The name is assigned only when it differs.
            if (sender is Pipeline pl && DisplayName != (sender as Pipeline).Name)
                DisplayName = (sender as Pipeline).Name;
        }

        public override void Dispose()
        {
            base.Dispose();

            // Setting null unsubscribes from the pipeline's Changed event.
            Pipeline = null;
        }
    }
}
