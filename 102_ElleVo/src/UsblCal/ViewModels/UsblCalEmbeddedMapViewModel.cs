/*
 * Hosts an InteractiveMapViewModel for a calibration, centred on its selected beacon, and keeps
 * the map's default center following the beacon's computed position while the screen is open. The
 * screen has no editable state, so its save and revert members do nothing. Closing it removes its
 * event subscription and disposes the map view model.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.UsblCal.Models;
using System;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.UsblCal.ViewModels
{
    public class UsblCalEmbeddedMapViewModel : SaveableScreen
    {
        private readonly UsblCalibration cal;
        private InteractiveMapViewModel mapVM;

        public UsblCalEmbeddedMapViewModel (UsblCalibration cal) : base(DialogButtons.OKCancel)
        {
            DisplayName = "Map";
            this.cal = cal;
            cal.BoxinCalculated += OnBoxinCalculated;
            var mapCenter = new Projected2D();
            // The center is the computed beacon position once the box-in has been calculated,
            // otherwise the configured starting position. With no selected beacon, the default
            // Projected2D is kept.
            if (cal.SelectedBeacon != null)
            {
                if (cal.SelectedBeacon.IsBoxinCalculated)
                {
                    mapCenter = cal.SelectedBeacon.ComputedBeaconGeo2D.ToProjected2D();
                }
                else
                {
                    mapCenter = cal.SelectedBeacon.Config.StartingBeaconGeo2D.ToProjected2D ();
                }
            }
            MapVM = new InteractiveMapViewModel(Angle.Empty, cal.Name, mapCenter);
        }

        void OnBoxinCalculated (object sender, EventArgs e)
        {
            // Any failure here, such as no selected beacon or MapVM already cleared, is swallowed,
            // so the exception never reaches the code raising the event.
            try
            {
                MapVM.DefaultMapCenter = cal.SelectedBeacon.ComputedBeaconGeo2D.ToProjected2D();
            }
            catch
            { }
        }

        public InteractiveMapViewModel MapVM
        {
            get => mapVM;
            set
            {
                mapVM = value;
                NotifyOfPropertyChange(nameof(MapVM));
            }
        }

        public override bool HasChanges()
        {
            return false; 
        }

        public override void SaveChanges()
        {
        }

        public override void RevertChanges()
        {
        }
        protected override void OnDeactivate (bool close)
        {
            base.OnDeactivate(close);
            // Only a real close releases resources. Unsubscribing stops the calibration from
            // calling back into a closed screen, and disposing the map closes its helper.
            if (close)
            {
                cal.BoxinCalculated -= OnBoxinCalculated;
                if (MapVM != null)
                {
                    MapVM.Dispose();
                    MapVM = null;
                }
            }
        }
    }
}
