/*
 * Builds the root "Pipeline" node of a tree of commands that take map coordinates. The root itself
 * refuses every coordinate and only holds children: a CreateNewPipeline entry first, then one
 * PipelineAcceptCoordinates per pipeline already in the pipeline service. Added and removed events
 * from the pipeline service keep that child list in step afterwards. Dispose must be called to
 * detach those event handlers from the service.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.Pipelines.Models
{
    /// <summary>
    /// Defines commands that can accept a coordinate.
    /// </summary>
    [Export( typeof( IAcceptCoordinates ) )]
    internal class AcceptCoordinates : IAcceptCoordinates
    {
        #region Fields

        private readonly IPipelineService pipelineService;
        private readonly IGuidanceObjectService guidanceObjectService;
        /// <summary>
        /// Mutable backing list; it is exposed only through the read-only Children wrapper.
        /// </summary>
        private readonly List<IAcceptCoordinates> children;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public AcceptCoordinates( IPipelineService pipelineService, IGuidanceObjectService guidanceObjectService)
        {
            this.pipelineService = pipelineService;
            this.guidanceObjectService = guidanceObjectService;

            children = new List<IAcceptCoordinates>
            {
                new CreateNewPipeline( pipelineService ),
            };

            // AsReadOnly wraps the list rather than copying it, so children added below and in the
            // event handlers still show through Children.
            Children = children.AsReadOnly();

            foreach ( var pipeline in pipelineService.Pipelines )
            {
                children.Add( new PipelineAcceptCoordinates( pipeline ) );
            }

            // Pipelines added after this point are picked up here; the loop above has already
            // covered the existing ones.
            pipelineService.PipelineAdded += OnPipelineAdded;
            pipelineService.PipelineRemoved += OnPipelineRemoved;
        }

        #endregion

        #region IAcceptCoordinates Members

        public string DisplayName => "Pipeline";

        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        private void OnPipelineAdded( object sender, EventArgs<Pipeline> e )
        {
            children.Add( new PipelineAcceptCoordinates( e.Value ) );
        }

        private void OnPipelineRemoved( object sender, EventArgs<Pipeline> e )
        {
            // Matches by pipeline Id, not by reference, and removes only the first match; an
            // unknown Id leaves the list unchanged.
            if ( children.OfType<PipelineAcceptCoordinates>().FirstOrDefault( i => i.Pipeline.Id == e.Value.Id ) is PipelineAcceptCoordinates child )
            {
                children.Remove( child );
                // The child is disposed only after it has left the list, so readers of Children
                // never see a disposed entry.
                child.Dispose();
            }
        }

        /// <summary>
        /// The root never handles a single coordinate itself; only its children do.
        /// </summary>
        public bool CanProcess( Projected2D coordinate )
        {
            return false;
        }

        public void Process( Projected2D coordinate )
        {
            
        }

        /// <summary>
        /// Lists of coordinates are refused as well, so Process with a list is never expected to
        /// run on the root.
        /// </summary>
        public bool CanProcess( IList<Projected2D> coordinates )
        {
            return false;
        }

        public void Process( IList<Projected2D> coordinates )
        {
        }

        public void Dispose()
        {
            pipelineService.PipelineAdded -= OnPipelineAdded;
            pipelineService.PipelineRemoved -= OnPipelineRemoved;
        }

        #endregion
    }
}
