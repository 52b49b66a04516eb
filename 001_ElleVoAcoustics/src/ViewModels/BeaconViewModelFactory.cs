/*
 * Picks the editor view model for a beacon by testing its runtime type in a fixed order and
 * passing the dialog buttons on. The first matching test wins, so a subtype has to be tested
 * before any base type it shares. Any other beacon type, or a null beacon, throws
 * ArgumentException.
 */
using System;

using ElleVo.Acoustics.Models;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Acoustics.ViewModels
{
    public static class BeaconViewModelFactory
    {
        public static BeaconViewModel Create(Beacon item, DialogButtons buttons = DialogButtons.None)
        {
            if (item is Marker6 marker6)
            {
                return new Marker6ViewModel(marker6, buttons);
            }
            if (item is DPTi6 dpti6)
            {
                return new DPTi6ViewModel(dpti6, buttons);
            }
            if (item is Compatt6 compatt6)
            {
                return new Compatt6ViewModel(compatt6, buttons);
            }
            if (item is HprBeacon hprBeacon)
            {
                return new HprBeaconViewModel(hprBeacon, buttons);
            }
            if (item is Compatt5 compatt5)
            {
                return new Compatt5ViewModel(compatt5, buttons);
            }
            if (item is SstBeacon sstBeacon)
            {
                return new SstBeaconViewModel(sstBeacon, buttons);
            }
            if (item is WsmBeacon wsmBeacon)
            {
                return new WsmBeaconViewModel(wsmBeacon, buttons);
            }
            if (item is GenericUsblBeacon gUsblBeacon)
            {
                return new GenericUsblBeaconViewModel(gUsblBeacon, buttons);
            }
            if (item is Sst6Beacon sst6Beacon)
            {
                return new Sst6BeaconViewModel(sst6Beacon, buttons);
            }

            // Reached for null as well, because an is-pattern never matches null.
            throw new ArgumentException();
        }
    }
}
