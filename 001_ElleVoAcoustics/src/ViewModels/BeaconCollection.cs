/*
 * Beacon selectors each pair the type names offered for new items with a predicate that decides
 * which beacons are included. The default includes every beacon. The 6G and HPR selectors include
 * only beacons whose runtime type exactly matches the listed classes. The explorer and dialog
 * collection view models differ only in their buttons: the dialog adds Select.
 */
using System;
using System.Collections.Generic;
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using Caliburn.Micro;
using ElleVo.Common.Events;

namespace ElleVo.Acoustics.ViewModels
{
  public class DefaultBeaconSelector : IBeaconSelector
  {
    public IEnumerable<string> NewItemTypes
    {
      get
      {
        // Builds a new array on every read.
        return new[]
        {
          "Compatt 6", "DPTi 6", "Marker 6", "Compatt 5", "HPR",
          "SST", "WSM", "Generic USBL", "SST 6"
        };
      }
    }

    public Func<Beacon, bool> BeaconSelector
    {
      get { return b => true; }
    }
  }

  public class BeaconSelector6G : IBeaconSelector
  {
    public IEnumerable<string> NewItemTypes
    {
      get
      {
        return new[]
        {
          "Compatt 6", "DPTi 6",
          "Marker 6"
        };
      }
    }

    public Func<Beacon, bool> BeaconSelector
    {
      // Uses an exact GetType comparison, so an instance of a class derived from Compatt6 returns
      // false.
      get {  return b => b.GetType() == typeof(Compatt6); }
    }
  }
  public class BeaconSelectorHPR : IBeaconSelector
  {
        public IEnumerable<string> NewItemTypes
        {
            get
            {
                return new[]
                {
          "HPR",
          "Generic USBL"
        };
            }
        }

        public Func<Beacon, bool> BeaconSelector
        {
            // Includes only beacons whose runtime type is exactly HprBeacon or GenericUsblBeacon.
            get { return b => b.GetType() == typeof(HprBeacon) || b.GetType() == typeof(GenericUsblBeacon); }
        }
   }

  public class BeaconCollectionExplorerViewModel : BeaconCollectionViewModel
  {
    /// <summary>
    /// The explorer offers New, Edit and Delete, with no Select.
    /// </summary>
    public BeaconCollectionExplorerViewModel(IBeaconService beaconService, IBeaconSelector beaconSelector = null) : base(beaconService, beaconSelector, DialogButtons.New | DialogButtons.Edit | DialogButtons.Delete)
    {
    }
  }

  public class BeaconCollectionDialogViewModel : BeaconCollectionViewModel
  {
    /// <summary>
    /// Adds Select to the explorer's buttons so the dialog can return a chosen beacon.
    /// </summary>
    public BeaconCollectionDialogViewModel(IBeaconService beaconService, IBeaconSelector beaconSelector = null) : base(beaconService, beaconSelector, DialogButtons.New | DialogButtons.Edit | DialogButtons.Delete | DialogButtons.Select)
    {
    }
  }
}
