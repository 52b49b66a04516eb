/*
 * Builds the explorer's Pipelines node, whose children are one PipelineExplorerItem per pipeline
 * of the service and whose view is a PipelinesViewModel with a Close button. Children are loaded
 * sorted by name when the service is set, added or removed as the service reports changes, and
 * re-sorted by name on a configuration change. Changes to Children go through the application
 * dispatcher. Dispose detaches from the service and disposes every child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ElleVo.Common.Events;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Pipelines.Models;
using ElleVo.ResourceLibrary.Fonts;

namespace ElleVo.Pipelines.ViewModels
{
    internal class PipelinesExplorerItem : ExplorerItem
    {
        #region Constructors

        public PipelinesExplorerItem(IPipelineService pipelineService) : 
            base(LocalizedResources.Strings.Pipelines,
                () => new PipelinesViewModel(pipelineService, DialogButtons.Close),
                null)
        { 
            this.PipelineService = pipelineService;

            SymbolContent = IconTextBlock.GetIconTextBlock(IconSymbol.PipelineY);
        }

        #endregion

        #region Properties

        private IPipelineService pipelineService;

        private IPipelineService PipelineService
        {
            get
            {
                return pipelineService;
            }

            set
            {
                // Replacing the service detaches the handlers and disposes and clears the old
                // children before the new service's pipelines are loaded.
                if (pipelineService != value)
                {
                    if (pipelineService != null)
                    {
                        pipelineService.PipelineAdded -= OnPipelineAdded;
                        pipelineService.PipelineRemoved -= OnPipelineRemoved;
                        pipelineService.ConfigChanged -= OnConfigChanged;


                        ClearAllPipelines();
                    }

                    pipelineService = value;

                    if (pipelineService != null)
                    {
                        // Existing pipelines are loaded, sorted by name, before the added and
                        // removed handlers are attached.
                        AddAllPipelines(pipelineService.Pipelines.OrderBy(s => s.Name).ToList());

                        pipelineService.PipelineAdded += OnPipelineAdded;
                        pipelineService.PipelineRemoved += OnPipelineRemoved;

                        pipelineService.ConfigChanged += OnConfigChanged;
                    }
                }
            }
        }

        #endregion

        #region Methods

        private void OnConfigChanged(object sender, EventArgs e)
        {
            try
            {
                // Copies the children first so they can be re-added after Children is cleared; the
                // cast below expects every child to be a PipelineExplorerItem.
                var tempChildren = Children.ToArray();

                Application.Current.Dispatcher.Invoke( new Action(() =>
                {

                    Children.Clear();
                    Children.AddRange(tempChildren.OrderBy(s => ((PipelineExplorerItem)s).Pipeline.Name));
                }));
            }
            catch
            { }
        }

        private void AddAllPipelines(IList<Pipeline> pipelines)
        {
            foreach (var p in pipelines)
            {
                AddPipeline(p);
            }
        }

        private void ClearAllPipelines()
        {
            foreach (var child in Children)
            {
                if (child.IsSelected) child.IsSelected = false; // For some reason SelectedItem isn't being updated, so we'll do it manually.
                child.Dispose();
            }

            Children.Clear();
        }

        private void AddPipeline(Pipeline pipeline)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Appended at the end, so a pipeline added later stays out of name order until the
                // next configuration change re-sorts the list.
                Children.Add(new PipelineExplorerItem(pipeline));
            }));
        }

        private void RemovePipeline(Pipeline pipeline)
        {
            var pipelines = Children.Where(s => s is PipelineExplorerItem);
            if (pipelines.Count() > 0)
            {
                // Takes the first child whose Pipeline compares equal, using ==, to the removed
                // one; without a match nothing happens.
                var found = pipelines.Where(s => ((PipelineExplorerItem)s).Pipeline == pipeline).FirstOrDefault();
                if (found != null)
                {
                    // The child is disposed on the calling thread, and only its removal from
                    // Children is dispatched to the UI thread.
                    found.Dispose();
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Children.Remove(found);
                    }));
                }
            }
        }

        #endregion

        #region Events

        private void OnPipelineAdded(object sender, EventArgs<Pipeline> e)
        {
            AddPipeline(e.Value);
        }

        private void OnPipelineRemoved(object sender, EventArgs<Pipeline> e)
        {
            RemovePipeline(e.Value);
        }

        #endregion

        public override void Dispose()
        {
            // Setting null detaches from the service and disposes and clears all children before
            // the base cleanup runs.
            PipelineService = null;

            base.Dispose();
        }
    }
}
