/*
 * View model for editing one Pipeline as a route. It adds 2D, 3D and overage graphics editors and
 * an optional overages editor to the base route editing. HasChanges, SaveChanges and RevertChanges
 * each go through all of these sub view models and then call the base route logic. It subscribes
 * to the pipeline's Changed event and reverts its edits to the model's state on every
 * notification, and it unsubscribes when closed. Name validation for IDataErrorInfo is tracked in
 * a flag field, which IsValid reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Routes;
using ElleVo.NavViewCore.Routes.ViewModels;
using ElleVo.Pipelines.Models;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelineViewModel : RouteViewModel, IPipelineViewModel, IDataErrorInfo
    {
        #region Fields

        private Pipeline pipeline;
        private OveragesViewModel overagesVM;
        private bool routeOverageInformationSelected;
        private bool overageTabSelected;
        private bool nodesTabSelected;
        private RouteInformationViewModel routeOverageInformationViewModel;

        #endregion

        #region Constructors

        public PipelineViewModel( Pipeline pipeline, DialogButtons dialogButtons = DialogButtons.None ) : base( pipeline, dialogButtons )
        {
            DisplayName = ElleVo.Pipelines.LocalizedResources.Strings.ConfigurePipeline;

            if ( pipeline is null )
            {
                throw new ArgumentNullException();
            }

            // Assigning through the setter subscribes to the pipeline's Changed event.
            Pipeline = pipeline;

            GraphicsVM = new PipelineGraphicsViewModel( pipeline.Graphics );
            Graphics3DVM = new PipelineGraphics3DViewModel( pipeline.Graphics3D );

            OverageGraphicsVM = new PipelineGraphicsViewModel( pipeline.OverageGraphics );

            // The overages editor exists only when the model has an overage list, which matches
            // what HasOverage reports.
            if ( pipeline.Overages is object )
            {
                OveragesVM = new OveragesViewModel( Pipeline );
            }

            NodesTabSelected = true;

            // Runs last, after every sub view model has been created, because it asks each of them
            // for pending changes.
            RevertChanges();
        }

        #endregion

        #region Properties

        public bool CanEdit => Common.Security.IsUser;

        public Pipeline Pipeline
        {
            get => pipeline; private set
            {
                // The reference check keeps the same pipeline from being subscribed twice;
                // assigning null only unsubscribes.
                if ( !ReferenceEquals( pipeline, value ) )
                {
                    if ( pipeline != null )
                    {
                        pipeline.Changed -= OnPipelineChanged;
                    }

                    pipeline = value;

                    if ( pipeline != null )
                    {
                        pipeline.Changed += OnPipelineChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Every model change throws away unsaved edits in this view. Exceptions are swallowed so
        /// they never reach the code that raised the event.
        /// </summary>
        private void OnPipelineChanged( object sender, EventArgs e )
        {
            try
            {
                RevertChanges();
            }
            catch ( Exception ) { }
        }

        public PipelineGraphicsViewModel GraphicsVM { get; private set; }

        public PipelineGraphics3DViewModel Graphics3DVM { get; set; }

        public PipelineGraphicsViewModel OverageGraphicsVM { get; private set; }

        /// <summary>
        /// Gets/Sets whether the model contains an overage. Handles adding or removing an overage
        /// </summary>
        public bool HasOverage
        {
            get => Pipeline?.Overages != null;
            // Checking creates a new empty overage list, which replaces any existing one, adds one
            // overage and selects the overage tab. Unchecking a non-empty list asks for
            // confirmation; if the user declines, the overages stay and the getter keeps returning
            // true.
            set
            {
                if ( value )
                {
                    // Add an overage when checked
                    Pipeline.Overages = new List<Overage>();
                    OveragesVM = new OveragesViewModel( Pipeline );
                    OveragesVM.Add();
                    OverageTabSelected = true;
                }
                else
                {
                    NodesTabSelected = true;

                    if ( Pipeline.Overages is object )
                    {
                        if ( Pipeline.Overages.Any() )
                        {
                            if ( MessageBox.Show( "This will remove all overage loops associated with this pipeline.\nAre you sure you wish to continue?",
                                                  "Confirm Remove Overage", MessageBoxButton.YesNo, MessageBoxImage.Question ) == MessageBoxResult.Yes )
                            {
                                Pipeline.Overages = null;
                                OveragesVM = null;
                            }
                        }
                        else
                        {
                            // Make sure actual null value is set
                            Pipeline.Overages = null;
                            OveragesVM = null;
                        }
                    }

                    Pipeline.NotifyChanged();
                }

                // Raised on both paths so that a bound checkbox reads the real state again, for
                // example after the user declines to remove.
                NotifyOfPropertyChange( nameof( HasOverage ) );
            }
        }

        public OveragesViewModel OveragesVM
        {
            get => overagesVM; set
            {
                overagesVM = value;
                NotifyOfPropertyChange( nameof( OveragesVM ) );
            }
        }

        public bool RouteOverageInformationSelected
        {
            get => routeOverageInformationSelected; set
            {
                if ( value != routeOverageInformationSelected )
                {
                    routeOverageInformationSelected = value;

                    // The route information is rebuilt from the current overage nodes and initial
                    // station each time this selection turns on.
                    if ( routeOverageInformationSelected )
                    {
                        RouteOverageInformationViewModel =
                            new RouteInformationViewModel( Pipeline.OverageNodes, Pipeline.InitialStation );
                    }
                }
            }
        }

        public bool OverageTabSelected
        {
            get => overageTabSelected; set
            {
                overageTabSelected = value;
                NotifyOfPropertyChange( nameof( OverageTabSelected ) );
            }
        }

        public bool NodesTabSelected
        {
            get => nodesTabSelected; set
            {
                nodesTabSelected = value;
                NotifyOfPropertyChange( nameof( NodesTabSelected ) );
            }
        }

        public RouteInformationViewModel RouteOverageInformationViewModel
        {
            get => routeOverageInformationViewModel; set
            {
                if ( !ReferenceEquals( value, routeOverageInformationViewModel ) )
                {
                    routeOverageInformationViewModel = value;
                    NotifyOfPropertyChange( nameof( RouteOverageInformationViewModel ) );
                }
            }
        }

        public bool IsEnabled => Common.Security.IsUser;

        #endregion

        #region Methods

        public void InsertNode( Projected2D position )
        {
            // The route is built from the node view models, which may hold unsaved edits, rather
            // than from the saved model.
            var tracker = new RouteTracker( RouteHelpers.CreateSegments( NodeViewModels.Select( i => new Node()
            {
                Name = i.Name,
                Geographic2D = i.Geographic2D,
            } ).ToList(), Geodetics.Geodesy.Instance.Working, false, false ) );

            tracker.ProjectToRoute( position );
            var node = new Node() { Geographic2D = position.ToGeographic2D() };
            // The new node goes right after the segment the position projects onto; for example, a
            // CurrentIndex of 2 inserts it at index 3.
            InsertNode( tracker.CurrentIndex + 1, node );

            Resequence();
        }

        protected override void OnDeactivate( bool close )
        {
            if ( close )
            {
                // Clearing the pipeline on close detaches the Changed handler, so a closed view no
                // longer reverts on model changes.
                Pipeline = null;
            }
        }

        /// <summary>
        /// Determines if the pipeline in its current state has unsaved changes
        /// </summary>
        /// <returns></returns>
        public override bool HasChanges()
        {
            // Overage edits count only while the pipeline has overages.
            if ( HasOverage )
            {
                if ( OveragesVM is object && OveragesVM.HasChanges() )
                {
                    return true;
                }
            }

            // The graphics editors are created in the constructor and are never set to null here,
            // so they are called without checks.
            return GraphicsVM.HasChanges() || Graphics3DVM.HasChanges() || OverageGraphicsVM.HasChanges() || base.HasChanges();
        }

        public override void SaveChanges()
        {
            GraphicsVM.SaveChanges();
            Graphics3DVM.SaveChanges();
            OverageGraphicsVM.SaveChanges();

            if ( HasOverage )
            {
                if ( OveragesVM is object && OveragesVM.HasChanges() )
                {
                    OveragesVM.SaveChanges();
                }
            }

            // IsUpdated is set before and again after CalculateOverages, so it is true when
            // base.SaveChanges runs whatever the calculation leaves. PipelineSyncService schedules
            // a sync when a changed pipeline has IsUpdated set.
            Pipeline.IsUpdated = true;

            CalculateOverages();

            Pipeline.IsUpdated = true;
            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            // The null checks let this run when a sub view model is not assigned, such as when
            // there are no overages.
            if ( HasOverage )
            {
                if ( OveragesVM is object && OveragesVM.HasChanges() )
                {
                    OveragesVM.RevertChanges();
                }
            }

            if ( GraphicsVM is object && GraphicsVM.HasChanges() )
            {
                GraphicsVM.RevertChanges();
            }

            if ( Graphics3DVM is object && Graphics3DVM.HasChanges() )
            {
                Graphics3DVM.RevertChanges();
            }

            if ( OverageGraphicsVM is object && OverageGraphicsVM.HasChanges() )
            {
                OverageGraphicsVM.RevertChanges();
            }

            base.RevertChanges();
        }

        private void CalculateOverages()
        {
            Pipeline.CalculateOverages();
        }

        public override bool IsValid()
        {
            if ( !base.IsValid() )
            {
                return false;
            }

            // The error flag reflects only properties that bindings have already asked to validate
            // through the indexer.
            return !IsError();
        }

        /// <summary>
        /// Holds one bit for each validated property; only Name is defined.
        /// </summary>
        [Flags]
        private enum PropertyFields { Name = 1 }

        public string Error => null;

        private bool error;

        /// <summary>
        /// Validation updates propertyError and the cached error flag as a side effect. For
        /// example, an empty Name sets the Name bit and error becomes true; a later non-empty Name
        /// clears the bit and error becomes false.
        /// </summary>
        public string this[ string property ]
        {
            get
            {
                string msg = null;

                if ( property == nameof( Name ) )
                {
                    if ( string.IsNullOrEmpty( Name ) )
                    {
                        msg = "Please specify a name";
                        propertyError |= PipelineViewModel.PropertyFields.Name;
                    }
                    else
                    {
                        propertyError &= ~PipelineViewModel.PropertyFields.Name;
                    }
                }

                // Asking about any other property also recomputes the flag from the bits already
                // set.
                error = ( int ) propertyError > 0;

                return msg;
            }
        }

        public bool IsError() => error;

        private PropertyFields propertyError;
        #endregion
    }
}
