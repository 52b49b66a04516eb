/*
 * View model for a dialog that edits a beacon reference configuration on a working copy rather
 * than on the object passed in. The constructor copies the passed config into localConfig and
 * keeps the original as model. Every bound property reads and writes only the copy and raises its
 * own change notification. HasChanges compares copy and original, SaveChanges pushes the copy into
 * the original, and RevertChanges pulls the original back into the copy.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.UsblCal.Models;

namespace ElleVo.UsblCal.ViewModels
{
   public class BeaconConfigViewModel : SaveableScreen
   {
      /// <summary>
      /// Working copy edited by the bound properties; the original stays untouched until
      /// SaveChanges.
      /// </summary>
      private BeaconReferenceConfig localConfig;
      /// <summary>
      /// Original object handed in by the caller, also returned by Model; edits reach it only
      /// through SaveChanges.
      /// </summary>
      private readonly BeaconReferenceConfig model;

      public BeaconConfigViewModel(BeaconReferenceConfig beaconReferenceConfig) : base(DialogButtons.OKCancel)
      {
         DisplayName = "Beacon Config";

         // The copy constructor gives the setters below a separate object, so cancelling the
         // dialog leaves the caller's config as it was.
         localConfig = new BeaconReferenceConfig(beaconReferenceConfig);
         model = beaconReferenceConfig;
      }

      public BeaconReferenceConfig Model
      {
         get => model;
      }

      public string Name
      {
         get { return localConfig.Name; }
         set
         {
            localConfig.Name = value;
            NotifyOfPropertyChange(() => Name);
         }
      }

      public string Description
      {
         get { return localConfig.Description; }
         set
         {
            localConfig.Description = value;
            NotifyOfPropertyChange(() => Description);
         }
      }

      public string Address
      {
       get { return localConfig.Address;}
       set
       {
          localConfig.Address = value;
          NotifyOfPropertyChange(() => Address);
       }
   }

      public Geographic2D StartingBeaconGeo2D
      {
         get => localConfig.StartingBeaconGeo2D;
         set
         {
            localConfig.StartingBeaconGeo2D = value;
            NotifyOfPropertyChange(() => StartingBeaconGeo2D);
         }
      }

      public Length StartingBeaconElevation
      {
         get => localConfig.StartingBeaconElevation;
         set
         {
            localConfig.StartingBeaconElevation = value;
            NotifyOfPropertyChange(() => StartingBeaconElevation);
         }
      }

      public bool IsBeaconPositionFixed
      {
         get => localConfig.IsBeaconPositionFixed;
         set
         {
            localConfig.IsBeaconPositionFixed = value;
            NotifyOfPropertyChange(() => IsBeaconPositionFixed);
         }
      }

      public bool IsBeaconDepthFixed
      {
         get => localConfig.IsBeaconDepthFixed;
         set
         {
            localConfig.IsBeaconDepthFixed = value;
            NotifyOfPropertyChange(() => IsBeaconDepthFixed);
         }
      }

      public Length StartingBeaconSigmaEast
      {
         get => localConfig.StartingBeaconSigmaEast;
         set
         {
            localConfig.StartingBeaconSigmaEast = value;
            NotifyOfPropertyChange(() => StartingBeaconSigmaEast);
         }
      }

      public Length StartingBeaconSigmaNorth
      {
         get => localConfig.StartingBeaconSigmaNorth;
         set
         {
            localConfig.StartingBeaconSigmaNorth = value;
            NotifyOfPropertyChange(() => StartingBeaconSigmaNorth);
         }
      }

      public Length StartingBeaconSigmaElevation
      {
         get => localConfig.StartingBeaconSigmaElevation;
         set
         {
            localConfig.StartingBeaconSigmaElevation = value;
            NotifyOfPropertyChange(() => StartingBeaconSigmaElevation);
         }
      }

      /// <summary>
      /// Reports changes whenever the working copy no longer equals the original under
      /// BeaconReferenceConfig.Equals, for example after Name is given a new value.
      /// </summary>
      public override bool HasChanges()
      {
         if (!localConfig.Equals(model))
         {
            return true;
         }
         return false;
      }

      public override void SaveChanges()
      {
         // Updates the original in place, so anyone holding that reference sees the saved values;
         // HasChanges then compares the copy against matching values.
         model.UpdateFrom(localConfig);
      }

      public override void RevertChanges()
      {
         localConfig.UpdateFrom(model);
         // UpdateFrom writes the copy without going through the property setters, so no
         // per-property notifications fire; Refresh makes bound views re-read every property.
         Refresh();
      }
   }
}
