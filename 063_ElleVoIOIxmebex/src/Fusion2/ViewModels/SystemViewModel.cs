/*
 * Top-level Save/Cancel screen for a fusion system. It rebuilds one VehicleViewModel per model
 * vehicle on initialization and whenever the model raises Changed, running the rebuild on the
 * dispatcher captured at construction. Save and revert are passed to each vehicle that reports
 * changes. Closing unhooks the model event and cleans up the vehicle view models.
 */
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.IO.Ixmebex.Fusion2.Models;
using System;
using System.Linq;
using System.Windows.Threading;

namespace ElleVo.IO.Ixmebex.Fusion2.ViewModels
{
    internal class SystemViewModel : SaveableScreen
    {

        private readonly Dispatcher dispatcher;
        public SystemViewModel( IFusionSystem fusionSystem ) :
            base( DialogButtons.SaveCancel )
        {
            FusionSystem = fusionSystem;
            DisplayName = "Fusion 2";
            // Captured here so that Changed events, raised on whatever thread, update the bound
            // collection on the thread that created this view model.
            dispatcher = Dispatcher.CurrentDispatcher;

            Vehicles = new BindableCollection<VehicleViewModel>();

            FusionSystem.Changed += OnFusionSystemChanged;
        }



        public IFusionSystem FusionSystem { get; }

        public BindableCollection<VehicleViewModel> Vehicles { get; }

        private void OnFusionSystemChanged( object sender, EventArgs e )
        {
            dispatcher.InvokeWithoutBlocking( UpdateFromModel );
        }

        #region Overrides 

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }


        protected override void OnDeactivate( bool close )
        {
            if( close )
            {
                FusionSystem.Changed -= OnFusionSystemChanged;

                foreach( var vehicle in Vehicles )
                {
                    vehicle.CleanUp();
                }
            }

            base.OnDeactivate( close );
        }

        #endregion


        // -------------------------------------------------
        #region Public Methods
        private void UpdateFromModel()
        {
            DisplayName = FusionSystem.DisplayName;

            // Old view models are cleaned up before they are dropped, so their event handlers and
            // solution timers stop.
            foreach( var vehicle in Vehicles )
            {
                vehicle.CleanUp();
            }

            Vehicles.Clear();

            // Rebuilding throws away any unsaved edits held in the previous vehicle view models.
            Vehicles.AddRange( FusionSystem.Vehicles.Select( i => new VehicleViewModel( i ) ) );
        }

        public override bool HasChanges()
        {
            // A vehicle's HasChanges also covers its solutions, so one edited solution makes the
            // whole screen dirty.
            return Vehicles.Any( i => i.HasChanges() );
        }

          
        public override void SaveChanges()
        {
            foreach( var vehicle in Vehicles )
            {
                if( vehicle.HasChanges())
                {
                    vehicle.SaveChanges();
                }
            }
        }   

        public override void RevertChanges()
        {
            foreach( var vehicle in Vehicles )
            {
                if( vehicle.HasChanges())
                {
                    vehicle.RevertChanges();
                }
            }
        }

        #endregion

    }
}
