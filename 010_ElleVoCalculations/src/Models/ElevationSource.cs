/*
 * Turns raw elevation readings into lever-arm-reduced elevations, using the pitch and roll that
 * the provider returns for each reading's time when a pitch/roll provider exists.
 * ProcessNewObservation, called by the base class for each incoming reading, rejects readings
 * whose elevation is invalid and sets IsValid from the corrected result. A base elevation set
 * through SetBaseObservation is compared with the latest corrected reading. The time and elevation
 * differences are then published under the Comparison data source and kept in DeltaTime and
 * DeltaElevation.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
   public class ElevationSource : ObservationSource<ElevationObservation>
   {
      public ElevationSource(Guid id, IObservationStrategy<ElevationObservation> observationStrategy, ObservationProvider<PitchRollObservation> pitchRollDataProvider) : base(id, observationStrategy)
      {
         this.pitchRollDataProvider = pitchRollDataProvider;
         this.Configuration = new ElevationConfiguration();
         // DeltaElevation stays invalid and DeltaTime stays zero until a base and a current
         // reading have been compared.
         this.DeltaElevation = Length.Invalid;

         // ComparisonDataSource already exists here because the base constructor creates it before
         // this body runs.
         this.deltaElevationDataSource = ComparisonDataSource.AddChild<DistanceObservation>("DeltaElevation", "Delta Elevation");
         this.deltaTimeDataSource = ComparisonDataSource.AddChild<TimeSpanObservation>("DeltaTime", "Delta Time");
      }

      #region XML Serialization

      public override XElement ToXElement(XName name)
      {
         var element = base.ToXElement(name);
         element.Add(this.Configuration.ToXElement("Config"));

         return element;
      }

      public override void FromXElement(XElement xElement)
      {
         base.FromXElement(xElement);

         // The base class reads the common fields first, and the lever-arm configuration is then
         // rebuilt from the Config child that ToXElement writes.
         var configElement = xElement.Element("Config");
         this.Configuration = new ElevationConfiguration(configElement);
      }
      #endregion

      /// <summary>
      /// Elevation Config containing offsets (distances from vessel reference point)
      /// and any other parameters for the ElevationSource
      /// </summary>
      public ElevationConfiguration Configuration { get; set; }

      /// <summary>
      /// Base/Datum Elevation Observation
      /// </summary>
      public ElevationObservation BaseObservation { get; private set; }

      /// <summary>
      /// Delta Time of each new and Base values
      /// </summary>
      public TimeSpan DeltaTime { get; private set; }

      /// <summary>
      /// Delta elevation of each new Elevation value from Datum
      /// </summary>
      public Length DeltaElevation { get; private set; }

      /// <summary>
      /// Applies corrections to observation and returns corrected version
      /// </summary>
      public CorrectedObservation<ElevationObservation> GetCorrectedObservation(ElevationObservation item)
      {
         PitchRollObservation pitchRoll = null;

         if (this.pitchRollDataProvider != null)
         {
            // When no provider exists or it returns null for this time, the angles below stay
            // empty and the reduction runs without attitude.
            pitchRoll = this.pitchRollDataProvider.GetObservation(item.SystemTime);
         }

         var pitch = Angle.Empty;
         var sigmaPitch = Angle.Empty;
         var roll = Angle.Empty;
         var sigmaRoll = Angle.Empty;
         if (pitchRoll != null)
         {
            pitch = pitchRoll.Pitch;
            sigmaPitch = pitchRoll.SigmaPitch;
            roll = pitchRoll.Roll;
            sigmaRoll = pitchRoll.SigmaRoll;
         }
         
         var corrected = LeverArmCalc.CalculateReducedElevationObservation(item, this.Configuration, pitch, sigmaPitch, roll, sigmaRoll, true);

         // Only the pitch/roll part of Rotations is filled; HeadingObservation stays unset.
         return new CorrectedObservation<ElevationObservation>(item, corrected, this)
                   { Rotations = new Rotations { PitchRollObservation = pitchRoll } };
      }

      public override CorrectedObservation<ElevationObservation> ProcessNewObservation(ElevationObservation item)
      {
         // An invalid raw reading marks the source invalid and returns null, which the base class
         // treats as a rejected reading.
         if (IsObservationValid(item))
         {
            var corrected = GetCorrectedObservation(item);

            // Validity follows the corrected value. A valid raw reading still makes the source
            // invalid if its corrected elevation is invalid.
            IsValid = IsObservationValid(corrected?.Corrected);

            return corrected;
         }
         else
         {
            IsValid = false;
         }

         return null;
      }

      private static bool IsObservationValid(ElevationObservation observation)
      {
         // A null observation counts as invalid instead of throwing.
         return observation?.Elevation.IsValid ?? false;
      }

      private void UpdateComparison(ElevationObservation currentObs, ElevationObservation baseObs)
      {
         if (currentObs == null || baseObs == null)
         {
            return;
         }

         // Both differences are current minus base. A base at 10 s and 5.0 m with a current
         // reading at 12 s and 5.3 m gives DeltaTime 2 s and DeltaElevation 0.3 m.
         this.DeltaTime = currentObs.SystemTime - baseObs.SystemTime;
         this.DeltaElevation = currentObs.Elevation - baseObs.Elevation;

         // Published values carry the later of the two times, which is 12 s in that example.
         var systemTime = TimeSpan.FromTicks(Math.Max(currentObs.SystemTime.Ticks, baseObs.SystemTime.Ticks));

         this.deltaTimeDataSource.Publish(new TimeSpanObservation(systemTime, this.DeltaTime));
         this.deltaElevationDataSource.Publish(new DistanceObservation(systemTime, this.DeltaElevation));
      }

      public override void SetBaseObservation(ElevationObservation value)
      {
         this.BaseObservation = value;
         // The comparison is refreshed only here, when a base is set. If no corrected reading has
         // arrived yet, nothing is published.
         UpdateComparison(this.CurrentObservation?.Corrected, this.BaseObservation);
      }

      #region Private Fields
      private readonly NavViewCore.Observations.DataSource<DistanceObservation> deltaElevationDataSource;
      private readonly NavViewCore.Observations.DataSource<TimeSpanObservation> deltaTimeDataSource;
      private ObservationProvider<PitchRollObservation> pitchRollDataProvider;
      #endregion
   }
}
