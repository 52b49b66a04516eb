/*
 * Builds a new pipeline from positions that arrive one call at a time, and is exported through MEF
 * as an IAcceptPosition. Each call appends a node. The first call after a reset also creates the
 * pipeline from the given name and description. A call with showDialog set opens the editor, adds
 * the pipeline to the service only on OK, and then clears the state so the next call starts a new
 * pipeline.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.NavViewCore.Routes;
using ElleVo.Pipelines.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace ElleVo.Pipelines.Models
{
    [Export(typeof(IAcceptPosition))]
    internal class PipelineFromPosition : IAcceptPosition
    {
        public Guid Id { get; } = new Guid("{16BAC6EE-2888-458C-A0A4-93550B9E3D18}");
        private readonly IPipelineService pipelineService;
        /// <summary>
        /// Both fields stay null between finished pipelines. A non-null pipeline means a build is
        /// in progress.
        /// </summary>
        private Pipeline pipeline;
        private List<Node> nodes;

        [ImportingConstructor]
        public PipelineFromPosition(IPipelineService pipelineService)
        {
            this.pipelineService = pipelineService;
        }

        public string Name => "Create Pipeline";

        public string Description => "Create new pipeline from the position";

        public Task AcceptPosition(string name, string description, string category, Geographic2D geographic2D, Length elevation, bool showDialog)
        {
            try
            {
                if (pipeline == null)
                {
                    // start a new one
                    pipeline = new Pipeline { Name = name, Description = description };
                    nodes = new List<Node>();
                }

                // Name, description and category are used only when a new pipeline starts. Later
                // calls add only their position and elevation.
                nodes.Add(new Node { Geographic2D = geographic2D, Elevation = elevation });

                if (showDialog)
                {
                    pipeline.SetNodes(nodes);

                    var result = DialogHelper.ShowDialog(new PipelineViewModel(pipeline, DialogButtons.None) { DialogButtons = DialogButtons.Ok | DialogButtons.Cancel });

                    if (result == true)
                    {
                        pipelineService.Add(pipeline);
                    }

                    // The reset runs after OK or Cancel. If an exception is thrown before this
                    // point, the partial pipeline stays and the next call keeps adding to it.
                    pipeline = null;
                    nodes = null;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error");
            }
            // All the work happens synchronously, so a finished task is returned even after an
            // error.
            return Task.CompletedTask;
        }

        public bool RequireMultiplePoints => true;

        public bool RequireSinglePoint => false;
    }
}
