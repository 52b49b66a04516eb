/*
 * Creates a new pipeline from a set of picked map coordinates. It accepts only lists of at least
 * two points, and only when Security.IsUser is true. Each point is turned into a geographic node,
 * the pipeline is registered with the pipeline service, and then its editor dialog opens.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Routes;
using ElleVo.Pipelines.ViewModels;

namespace ElleVo.Pipelines.Models
{
    internal class CreateNewPipeline : IAcceptCoordinates
    {
        private readonly IPipelineService pipelineService;

        public CreateNewPipeline(IPipelineService pipelineService)
        {
            this.pipelineService = pipelineService;

            Children = null;
        }

        public string DisplayName => "New Pipeline";

        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        public bool CanProcess(Projected2D coordinate)
        {
            return false;
        }

        public void Process(Projected2D coordinate)
        {
            // do nothing
        }

        /// <summary>
        /// A null list is rejected before Count is read. One coordinate also fails, because a
        /// pipeline needs at least two nodes.
        /// </summary>
        public bool CanProcess(IList<Projected2D> coordinates)
        {
            if (coordinates == null) return false;

            return Security.IsUser && coordinates.Count > 1;
        }

        /// <summary>
        /// Projected points are converted to geographic coordinates one by one. Add runs before the
        /// dialog and ignores its result, so the pipeline is registered whichever button the user
        /// picks.
        /// </summary>
        public void Process(IList<Projected2D> coordinates)
        {
            var nodes = coordinates.Select(i => new Node() { Geographic2D = i.ToGeographic2D() });
            var pipeline = new Pipeline();
            pipeline.SetNodes(nodes);

            pipelineService.Add(pipeline);

            // The dialog buttons are set in the initializer, so the view model's
            // DialogButtons.None from the constructor is replaced by Ok, Cancel and Apply.
            DialogHelper.ShowDialog(new PipelineViewModel(pipeline, DialogButtons.None)
            {
                DialogButtons = DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply
            });
        }

        public void Dispose()
        {

        }
    }
}
