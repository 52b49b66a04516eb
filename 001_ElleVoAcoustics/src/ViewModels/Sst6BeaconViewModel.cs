/*
 * Adds an address choice to the beacon edit dialog. The selected address is kept in the dialog
 * until saved, and every change of address renames the beacon through Sst6Beacon.FormatName.
 */
using System.Collections.Generic;
using ElleVo.Acoustics.Models;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    public class Sst6BeaconViewModel : BeaconViewModel
    {
        string address;

        public Sst6BeaconViewModel(Sst6Beacon beacon, DialogButtons buttons)
            : base(beacon, buttons)
        {
            DisplayName = "Small Seismic Transponder 6";
        }

        public Sst6Beacon Sst6Beacon { get { return Beacon as Sst6Beacon; } }

        /// <summary>
        /// The choices for Address come from the beacon model.
        /// </summary>
        public IEnumerable<string> Addresses => Sst6Beacon.Addresses;

        public string Address
        {
            get { return address; }
            set
            {
                if (value != address)
                {
                    address = value;
                    // The new name is built from the current Name and the new address. It is only
                    // rebuilt when the address actually changes.
                    Name = Sst6Beacon.FormatName(Name, address);
                    NotifyOfPropertyChange("Address");
                }
            }
        }

        public override void InitializeData()
        {
            // Loads the stored address through the setter, which also reformats Name.
            Address = Sst6Beacon.Address;
        }

        public override bool HasChanges()
        {
            // An edited address alone counts as a change.
            return base.HasChanges() || Address != Sst6Beacon.Address;
        }

        public override void SaveChanges()
        {
            // The address is written before the base save runs.
            Sst6Beacon.Address = Address;
            base.SaveChanges();
        }
    }
}
