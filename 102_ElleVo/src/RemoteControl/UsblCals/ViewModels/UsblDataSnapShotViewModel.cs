/*
 * Presents one UsblDataSnapshot as display text for a view. Update formats each observation's
 * value together with its age in seconds. Each property setter raises a change notification only
 * when its text really differs, so repeated updates with unchanged readings leave bound controls
 * untouched.
 */
using ElleVo.NavViewCore.Observations;
using ElleVo.UsblCal.Models;
using Caliburn.Micro;
using ElleVo.Common.Time;

namespace ElleVo.RemoteControl.UsblCals.ViewModels
{
   class UsblDataSnapShotViewModel : Caliburn.Micro.Screen
   {
      public UsblDataSnapShotViewModel()
      {

      }

      /// <summary>
      /// All five observations in data must be non-null, because each one is dereferenced. Every
      /// call recomputes all ten strings from the snapshot.
      /// </summary>
      public void Update(UsblDataSnapshot data)
      {
         Geographic2D = data.Geo2D.Geographic2D.ToFormattedCRSString(" ");
         Geo2DAge = data.Geo2D.Age.ToAgeSecondsString();
         Heading = data.Heading.Heading.ToDisplayAngleString();
         HeadingAge = data.Heading.Age.ToAgeSecondsString();
         Elevation = data.Elevation.Elevation.ToDisplayElevationString();
         ElevationAge = data.Elevation.Age.ToAgeSecondsString();
         // Pitch and roll share one line with P: and R: prefixes, for example "P:1.2 R:-0.4" in
         // whatever format ToDisplayAngleString produces.
         PitchRoll = $"P:{data.PitchRoll.Pitch.ToDisplayAngleString()} R:{data.PitchRoll.Roll.ToDisplayAngleString()}";
         PitchRollAge = data.PitchRoll.Age.ToAgeSecondsString();
         // The X, Y and Z offsets plus the observation code are shown as a single string.
         Usbl = $"X:{data.UsblObs.XValue.ToDistanceString()} Y:{data.UsblObs.YValue.ToDistanceString()} Z:{data.UsblObs.ZValue.ToDistanceString()} Code:{data.UsblObs.Code}";
         UsblAge = data.UsblObs.Age.ToAgeSecondsString();
      }

      private string geographic2D;
      private string geo2DAge;
      private string heading;
      private string headingAge;
      private string elevation;
      private string elevationAge;
      private string pitchRoll;
      private string pitchRollAge;
      private string usbl;
      private string usblAge;
      private bool isValid;

      public string Geographic2D
      {
         get => geographic2D;
         set
         {
            // String comparison is by value, so identical text triggers no notification.
            // NotifyOfPropertyChange with no argument picks up the calling property's name.
            if (value == geographic2D) return;
            geographic2D = value;
            NotifyOfPropertyChange();
         }
      }

      public string Geo2DAge
      {
         get => geo2DAge;
         set
         {
            if (value == geo2DAge) return;
            geo2DAge = value;
            NotifyOfPropertyChange();
         }
      }

      public string Heading
      {
         get => heading;
         set
         {
            if (value == heading) return;
            heading = value;
            NotifyOfPropertyChange();
         }
      }

      public string HeadingAge
      {
         get => headingAge;
         set
         {
            if (value == headingAge) return;
            headingAge = value;
            NotifyOfPropertyChange();
         }
      }

      public string Elevation
      {
         get => elevation;
         set
         {
            if (value == elevation) return;
            elevation = value;
            NotifyOfPropertyChange();
         }
      }

      public string ElevationAge
      {
         get => elevationAge;
         set
         {
            if (value == elevationAge) return;
            elevationAge = value;
            NotifyOfPropertyChange();
         }
      }

      public string PitchRoll
      {
         get => pitchRoll;
         set
         {
            if (value == pitchRoll) return;
            pitchRoll = value;
            NotifyOfPropertyChange();
         }
      }

      public string PitchRollAge
      {
         get => pitchRollAge;
         set
         {
            if (value == pitchRollAge) return;
            pitchRollAge = value;
            NotifyOfPropertyChange();
         }
      }

      public string Usbl
      {
         get => usbl;
         set
         {
            if (value == usbl) return;
            usbl = value;
            NotifyOfPropertyChange();
         }
      }

      public string UsblAge
      {
         get => usblAge;
         set
         {
            if (value == usblAge) return;
            usblAge = value;
            NotifyOfPropertyChange();
         }
      }

      /// <summary>
      /// Set by callers, not by Update.
      /// </summary>
      public bool IsValid
      {
         get => isValid;
         set
         {
            if (value == isValid) return;
            isValid = value;
            NotifyOfPropertyChange();
         }
      }
   }
}
