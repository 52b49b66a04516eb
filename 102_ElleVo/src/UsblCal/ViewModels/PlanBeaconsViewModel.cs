/*
 * Edits the planned list of beacon references as one wizard page. Existing references from the
 * processing config are wrapped for editing. Add creates a new reference with default position and
 * uncertainty values from the selected available beacon, and Remove drops the selected reference.
 * Save commits each wrapper's edits, then replaces the config's list with new configs built from
 * the wrappers' models and points the selected beacon id at the first entry.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.UsblCal.Models;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.UsblCal.ViewModels
{
    /// <summary>
    /// Name and address of one beacon the user can add; the address is copied onto the new
    /// reference by Add.
    /// </summary>
    public class AvailableBeaconInfo : BindableObject
    {
        public string Name { get; set; }

        public string Address { get; set; }
    }

    internal class PlanBeaconsViewModel : WizardScreen, IAddRemove
    {
        private readonly UsblCalProcessingConfig config;
        private AvailableBeaconInfo selectedBeacon;
        private BeaconConfigViewModel selectedBeaconReference;

        public PlanBeaconsViewModel(UsblCalProcessingConfig config, List<AvailableBeaconInfo> availableBeacons)
        {
            this.config = config;
            this.DisplayName = "Plan Beacon References";

            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.AddAndRemove, this);

            BeaconReferences = new Caliburn.Micro.BindableCollection<BeaconConfigViewModel>();
            BeaconReferences.AddRange(config.BeaconReferences.Select(s => new BeaconConfigViewModel(s)));

            AvailableBeacons = new Caliburn.Micro.BindableCollection<AvailableBeaconInfo>(availableBeacons);

            // Null when no beacons are available, which keeps Add disabled.
            SelectedBeacon = AvailableBeacons.FirstOrDefault();
        }

        public Caliburn.Micro.BindableCollection<AvailableBeaconInfo> AvailableBeacons { get; }

        public AvailableBeaconInfo SelectedBeacon
        {
            get { return selectedBeacon; }
            set
            {
                selectedBeacon = value;
                NotifyOfPropertyChange(nameof(SelectedBeacon));
            }
        }

        public Caliburn.Micro.BindableCollection<BeaconConfigViewModel> BeaconReferences { get; set; }

        public BeaconConfigViewModel SelectedBeaconReference
        {
            get { return selectedBeaconReference; }
            set
            {
                selectedBeaconReference = value;
                NotifyOfPropertyChange(nameof(SelectedBeaconReference));
            }
        }

        public override void Save()
        {
            // Each wrapper commits its pending edits to its model first, so the rebuilt list below
            // holds the edited values.
            foreach (var item in BeaconReferences)
            {
                item.SaveChanges();
            }

            // The config's list is cleared and rebuilt, so references removed in the UI disappear
            // and the config keeps the screen's order.
            config.BeaconReferences.Clear();
            config.BeaconReferences.AddRange(BeaconReferences.Select(s => new BeaconReferenceConfig(s.Model)));
            // An empty list sets the selected id to 0.
            config.SelectedBeaconId = config.BeaconReferences.FirstOrDefault()?.Id ?? 0;
        }

        public override bool IsValid
        {
            // The page is valid once at least one reference has a non-blank address; an empty list
            // is invalid.
            get { return BeaconReferences.Any(s => !string.IsNullOrWhiteSpace(s.Address)); }
        }

        public bool CanRemove()
        {
            return SelectedBeaconReference != null;
        }

        public void Remove()
        {
            BeaconReferences.Remove(SelectedBeaconReference);
        }

        public bool CanAdd()
        {
            return SelectedBeacon != null;
        }

        /// <summary>
        /// Adding the same available beacon twice gives two separate references. Each new reference
        /// starts at Geographic2D.Default with elevation -500 m and a 50 m sigma on east, north and
        /// elevation.
        /// </summary>
        public void Add()
        {
            var model = new BeaconReferenceConfig()
            {
                Name = SelectedBeacon.Name,
                StartingBeaconGeo2D = Geographic2D.Default,
                StartingBeaconElevation = Length.FromMetres(-500),
                StartingBeaconSigmaEast = Length.FromMetres(50),
                StartingBeaconSigmaNorth = Length.FromMetres(50),
                StartingBeaconSigmaElevation = Length.FromMetres(50),
            };

            model.Address = SelectedBeacon.Address;

            BeaconReferences.Add(new BeaconConfigViewModel(model));
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }
    }
}
