/*
 * Editing screen for one fusion vehicle. It holds a local acoustics flag and one SolutionViewModel
 * per model solution. Both are rebuilt from the model on construction, on initialization, on
 * revert and on each Changed event, which is sent through the captured dispatcher. Saving sends
 * the acoustics setting only when it differs from the model, then saves each changed solution.
 * CleanUp unhooks the model event and stops the solution view models.
 */
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.IO.Ixmebex.Fusion2.Models;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;

namespace ElleVo.IO.Ixmebex.Fusion2.ViewModels
{
    internal class VehicleViewModel : SaveableScreen
    {
        #region Private Data Members
        private readonly Dispatcher dispatcher;
        /// <summary>
        /// Edited acoustics flag; a null model value loads as false.
        /// </summary>
        private bool isAcousticsEnabled;

        #endregion

        //-------------------------------------------------------------
        #region Construction

        public VehicleViewModel( FusionVehicle fusionVehicle )
            : base( DialogButtons.SaveCancel )
        {
            FusionVehicle = fusionVehicle;
            DisplayName = FusionVehicle.Name ?? "";
            dispatcher = Dispatcher.CurrentDispatcher;
            Solutions = new BindableCollection<SolutionViewModel>();

            UpdateFromModel();

            FusionVehicle.Changed += OnFusionVehicleChanged;
        }

        #endregion

        //-------------------------------------------------------------
        #region Public Properties

        public FusionVehicle FusionVehicle { get; }

        public string Name => FusionVehicle.Name;

        public bool IsAcousticsEnabled
        {
            get => isAcousticsEnabled;

            set
            {
                // Setting the same value raises no notification.
                if( isAcousticsEnabled == value )
                {
                    return;
                }

                isAcousticsEnabled = value;
                NotifyOfPropertyChange( nameof( IsAcousticsEnabled ) );
            }
        }

        public BindableCollection<SolutionViewModel> Solutions { get; }


        #endregion

        //-------------------------------------------------------------
        #region Private Methods
        private void OnFusionVehicleChanged( object sender, EventArgs e )
        {
            // Runs on the dispatcher captured in the constructor, so the Solutions collection is
            // only changed on that thread.
            dispatcher.InvokeWithoutBlocking( UpdateFromModel );
        }
        #endregion

        //-------------------------------------------------------------
        #region Overrides 

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }


        protected override void OnActivate()
        {
            base.OnActivate();
        }


        protected override void OnDeactivate( bool close )
        {
            if( close )
            {
                // Only the model event is unhooked here; the solution view models are stopped by
                // CleanUp.
                FusionVehicle.Changed -= OnFusionVehicleChanged;
            }

            base.OnDeactivate( close );
        }

        #endregion

        #region Public Methods

        private void UpdateFromModel()
        {
            // GetValueOrDefault turns a null model setting into false.
            IsAcousticsEnabled = FusionVehicle.Vehicle.Acoustics.GetValueOrDefault();

            foreach( var solution in Solutions )
            {
                solution.CleanUp();
            }

            Solutions.Clear();

            // Old solution view models were cleaned up above, so only the new ones keep timers
            // running.
            Solutions.AddRange( FusionVehicle.Solutions.Select( i => new SolutionViewModel( i ) ) );
        }

        public override bool HasChanges()
        {
            // True if the acoustics flag differs from the model or any solution reports an edit.
            if( IsAcousticsEnabled != FusionVehicle.Vehicle.Acoustics ||
                Solutions.Any( i => i.HasChanges() ) )
            {
                return true;
            }

            return false;
        }


        public override void SaveChanges()
        {
            try
            {
              
                // The acoustics request is sent only when the flag differs from the model, and
                // this blocks until it finishes before any solution is saved.
                if( IsAcousticsEnabled != FusionVehicle.Vehicle.Acoustics )
                {
                    AsyncHelper.RunSync( () => FusionVehicle.UpdateVehicleAcousticsAsync( IsAcousticsEnabled ) );
                }

                foreach( var solution in Solutions )
                {
                    if( solution.HasChanges() )
                    {
                        solution.SaveChanges();
                    }
                }
            }
            catch( Exception ex )
            {
                // A failed acoustics update skips every solution save. The error is logged and
                // shown rather than rethrown. Solution saves handle their own exceptions.
                Trace.WriteLine( ex );

                MessageBox.Show( ex.Message );
            }
        }  

        public override void RevertChanges()
        {
            // Rebuilds the solution view models from the model, discarding their edits as well as
            // the acoustics edit.
            UpdateFromModel();
        }


        public void CleanUp()
        {
            FusionVehicle.Changed -= OnFusionVehicleChanged;

            foreach( var solution in Solutions )
            {
                solution.CleanUp();
            }
        }

        #endregion

    }
}
