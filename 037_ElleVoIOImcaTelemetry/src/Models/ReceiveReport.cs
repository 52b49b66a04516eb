/*
 * Builds and feeds the DataSource tree for one telemetry descriptor: a sentence source with child
 * sources for each measured quantity, a combined compound source, a geographic position source and
 * an auxiliary-data interpreter. Publish first optionally marks stale quantities using
 * per-quantity counters compared against the previous sentence. It then publishes the sentence and
 * turns it into observations. Each observation goes to its own child source and also into a single
 * CompoundObservation keyed by PipelaySources names. The sentence is then kept as the baseline for
 * the next call.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using Area = ElleVo.Common.Units.Area;
using ElleVo.Geodetics;
using ElleVo.IO.ImcaTelemetry.DataSentences;
using ElleVo.NavViewCore.DataToObs.Models;
using ElleVo.NavViewCore.Observations;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IO.ImcaTelemetry.Models
{
   internal class ReceiveReport : IUniqueName
   {
      /// <summary>
      /// Position source attached to the report's DataSource; UpdateConfig changes its input CRS in
      /// place.
      /// </summary>
      private readonly Geographic2DInputDataSource geographic2DDataSource;

      private readonly DataSource<ElevationObservation> elevationDataSource;
      private readonly DataSource<HeadingObservation>   headingDataSource;
      private readonly DataSource<PitchRollObservation> pitchRollDataSource;
      private readonly DataSource<DistanceObservation>  bathyDepthDataSource;
      private readonly DataSource<DistanceObservation>  bathyAltitudeDataSource;
      private readonly DataSource<ElevationObservation> bathyElevationDataSource;
      private readonly DataSource<DistanceObservation>  burialDataSource;
      private readonly DataSource<ForceObservation>     towTensionDataSource;

      private readonly DataSource<CompoundObservation> compoundObservationDataSource;

      /// <summary>
      /// Previous sentence passed to Publish; while it is null, the stale checks are skipped
      /// entirely.
      /// </summary>
      private ImcaTelemetryDataSentence lastImcaTelemetryDataSentence = null;

      /// <summary>
      /// Each stale counter counts consecutive sentences whose value did not change, and a change
      /// resets it to 0. With the limit of 10, repeats 1 to 9 are still published and the tenth is
      /// blocked. The increment stops once the count passes 100, so it stays at 101.
      /// </summary>
      private int stalePositionCount = 0;
      private int StalePositionLimit = 10;

      private int staleElevationCount = 0;
      private int StaleElevationLimit = 10;

      private int staleHeadingCount = 0;
      private int StaleHeadingLimit = 10;

      private int staleAttitudeCount = 0;
      private int StaleAttitudeLimit = 10;

      private int staleTowTensionCount = 0;
      private int StaleTowTensionLimit = 10;

      private int staleAltitudeCount = 0;
      private int StaleAltitudeLimit = 10;

      private int staleDepthCount = 0;
      private int StaleDepthLimit = 10;

      private int staleBurialCount = 0;
      private int StaleBurialLimit = 10;

      public ReceiveReport(ReceiveReportConfig config, IGeographic2DCrs inputGeographic2DCrs)
      {
         Config     = config;
         // The report itself is the unique name for this source, so its Name and Id come from
         // Config.
         DataSource = DataSourceFactory.CreateForDataSentence(this, typeof(ImcaTelemetryDataSentence));

         // Auxiliary strings from each sentence are interpreted by this strategy, whose source
         // sits under the report.
         AuxiliaryInterpreter = new GenericDataStrategy(this, "Auxiliary Data", config.GenericStrategyConfig);
         DataSource.AddChild(AuxiliaryInterpreter.DataSource);

         // The input CRS is supplied at construction and replaced later by UpdateConfig.
         geographic2DDataSource = new Geographic2DInputDataSource(DataSource, inputGeographic2DCrs);

         elevationDataSource     = DataSource.AddChild<ElevationObservation>("Elevation", "Elevation");
         headingDataSource       = DataSource.AddChild<HeadingObservation>("Heading", "Heading");
         pitchRollDataSource     = DataSource.AddChild<PitchRollObservation>("PitchRoll", "Pitch-Roll");
         bathyDepthDataSource    = DataSource.AddChild<DistanceObservation>("BathyDepth", "Bathy Depth");
         bathyAltitudeDataSource = DataSource.AddChild<DistanceObservation>("Distance", "Bathy Altitude");
         bathyElevationDataSource = DataSource.AddChild<ElevationObservation>("BathyElevation", "Bathy Elevation");

         burialDataSource     = DataSource.AddChild<DistanceObservation>("Burial", "Burial");
         towTensionDataSource = DataSource.AddChild<ForceObservation>("Force", "Tow tension");

         compoundObservationDataSource = DataSource.AddChild<CompoundObservation>("Compound", "Compound");

         lastImcaTelemetryDataSentence = null;

         stalePositionCount = 0;
         staleElevationCount = 0;
         staleHeadingCount = 0;
         staleAttitudeCount = 0;
         staleTowTensionCount = 0;
         staleAltitudeCount = 0;
         staleDepthCount = 0;
         staleBurialCount = 0;
      }

      public ReceiveReportConfig Config { get; private set; }
      /// <summary>
      /// Id, Name, Description and Descriptor all read through Config, so replacing Config renames
      /// the report at once.
      /// </summary>
      public System.Guid Id { get {  return Config.Id; } }
      public string Name { get { return Config.Descriptor; } }
      public string Description { get { return Config.Descriptor; } }
      public string Descriptor { get { return Config.Descriptor; } }

      public DataSource DataSource { get; private set; }
      public GenericDataStrategy AuxiliaryInterpreter { get; private set; }

      /// <summary>
      /// Only the config, the CRS and the auxiliary settings change; the child sources built in the
      /// constructor stay as they are.
      /// </summary>
      public void UpdateConfig(ReceiveReportConfig config, IGeographic2DCrs inputGeographic2DCrs)
      {
         Config = config;
         geographic2DDataSource.InputGeographic2DCrs = inputGeographic2DCrs;
         AuxiliaryInterpreter.UpdateConfig(config.GenericStrategyConfig);
         // The new auxiliary settings are handed over first and then applied.
         AuxiliaryInterpreter.ApplyConfig();
      }

      public void Publish(ImcaTelemetryDataSentence imcaSentence, bool shouldRejectStaleData)
      {
         if (imcaSentence == null) return;

         // Stale filtering runs only when it is requested and a previous sentence exists.
         if(shouldRejectStaleData && lastImcaTelemetryDataSentence != null)
         {
            // A repeated message time blocks all eight quantities but leaves every counter
            // untouched.
            if (!imcaSentence.HasMessageTimeChanged(lastImcaTelemetryDataSentence))
            {
               imcaSentence.CanPublishPositionData = false;
               imcaSentence.CanPublishElevationData = false;
               imcaSentence.CanPublishHeadingData = false;
               imcaSentence.CanPublishAttitudeData = false;
               imcaSentence.CanPublishBathyDepthData = false;
               imcaSentence.CanPublishBathyAltitudeData = false;
               imcaSentence.CanPublishTowTensionData = false;
               imcaSentence.CanPublishBurialData = false;
            }
            else
            {
               if(imcaSentence.HasPositionChanged(lastImcaTelemetryDataSentence))
               {
                  stalePositionCount = 0;
               }
               else
               {
                  // Increments up to a cap of 101, so a long unchanged run cannot overflow.
                  stalePositionCount += (stalePositionCount <= 100) ? 1 : 0;
               }
               // A count below the limit allows publishing; for example, a count of 9 allows it
               // and a count of 10 blocks it.
               imcaSentence.CanPublishPositionData = (stalePositionCount < StalePositionLimit);

               if (imcaSentence.HasElevationChanged(lastImcaTelemetryDataSentence))
               {
                  staleElevationCount = 0;
               }
               else
               {
                  staleElevationCount += (staleElevationCount <= 100) ? 1 : 0;
               }
               imcaSentence.CanPublishElevationData = (staleElevationCount < StaleElevationLimit);

               if (imcaSentence.HasHeadingChanged(lastImcaTelemetryDataSentence))
               {
                  staleHeadingCount = 0;
               }
               else
               {
                  staleHeadingCount += (staleHeadingCount <= 100) ? 1 : 0;
               }
               imcaSentence.CanPublishHeadingData = (staleHeadingCount < StaleHeadingLimit);

               if (imcaSentence.HasAttitudeChanged(lastImcaTelemetryDataSentence))
               {
                  staleAttitudeCount = 0;
               }
               else
               {
                  staleAttitudeCount += (staleAttitudeCount <= 100) ? 1 : 0;
               }
               imcaSentence.CanPublishAttitudeData = (staleAttitudeCount < StaleAttitudeLimit);

               if (imcaSentence.HasAltitudeChanged(lastImcaTelemetryDataSentence))
               {
                  staleAltitudeCount = 0;
               }
               else
               {
                  staleAltitudeCount += (staleAltitudeCount <= 100) ? 1 : 0;
               }
               imcaSentence.CanPublishBathyAltitudeData = (staleAltitudeCount < StaleAltitudeLimit);

               if (imcaSentence.HasDepthChanged(lastImcaTelemetryDataSentence))
               {
                  staleDepthCount = 0;
               }
               else
               {
                  staleDepthCount += (staleDepthCount <= 100) ? 1 : 0;
               }
               imcaSentence.CanPublishBathyDepthData = (staleDepthCount < StaleDepthLimit);

               if (imcaSentence.HasTowTensionChanged(lastImcaTelemetryDataSentence))
               {
                  staleTowTensionCount = 0;
               }
               else
               {
                  staleTowTensionCount += (staleTowTensionCount <= 100) ? 1 : 0;
               }
               imcaSentence.CanPublishTowTensionData = (staleTowTensionCount < StaleTowTensionLimit);

               if (imcaSentence.HasBurialChanged(lastImcaTelemetryDataSentence))
               {
                  staleBurialCount = 0;
               }
               else
               {
                  staleBurialCount += (staleBurialCount <= 100) ? 1 : 0;
               }
               imcaSentence.CanPublishBurialData = (staleBurialCount < StaleBurialLimit);
            }
         }

         // The sentence is published after its CanPublish flags are set, with the flags as they
         // stand at this point.
         DataSource.PublishDataSentence(imcaSentence);

         // Each PipelaySources key is added at most once below, since Dictionary.Add throws on a
         // duplicate key.
         var observations = new Dictionary<string, object>();

         // Each Create…Observation result is published and collected only when it is non-null.
         var elevationObs = imcaSentence.CreateElevationObservation();
         if (elevationObs != null)
         {
            observations.Add(PipelaySources.SurveyElevation, elevationObs);
            elevationDataSource.Publish(elevationObs);
         }

         var headingObs = imcaSentence.CreateHeadingObservation();
         if (headingObs != null)
         {
            observations.Add(PipelaySources.SurveyHeading, headingObs);
            headingDataSource.Publish(headingObs);
         }

         var pitchRollObs = imcaSentence.CreatePitchRollObservation();
         if(pitchRollObs != null)
         {
            observations.Add(PipelaySources.SurveyAttitude, pitchRollObs);
            pitchRollDataSource.Publish(pitchRollObs);
         }

         var bathyAltitudeObs = imcaSentence.CreateBathyAltitudeObservation();
         if (bathyAltitudeObs != null)
         {
            observations.Add(PipelaySources.SurveyAltitude, bathyAltitudeObs);
            bathyAltitudeDataSource.Publish(bathyAltitudeObs);
         }

         var bathyDepthObs = imcaSentence.CreateBathyDepthObservation();
         if (bathyDepthObs != null)
         {
            observations.Add(PipelaySources.SurveyBathy, bathyDepthObs);
            bathyDepthDataSource.Publish(bathyDepthObs);
         }

         // Bathy elevation is derived only when both depth and altitude observations exist. It is
         // the sum of the two distances passed through Length.Inverse and stamped with the depth
         // observation's SystemTime.
         if(bathyDepthObs != null && bathyAltitudeObs != null)
         {
            Length bathyElevation = (bathyDepthObs.Distance + bathyAltitudeObs.Distance).Inverse();
            var bathyElevationObs = new ElevationObservation(bathyDepthObs.SystemTime, bathyElevation);
            bathyElevationDataSource.Publish(bathyElevationObs);
            observations.Add(PipelaySources.SurveySeabedElevation, bathyElevationObs);
         }

         var towTensionObs = imcaSentence.CreateTowTensionObservation();
         if (towTensionObs != null)
         {
            towTensionDataSource.Publish(towTensionObs);
            observations.Add(PipelaySources.SurveyTension, towTensionObs);
         }

         var burialObs = imcaSentence.CreateBurialObservation();
         if (burialObs != null)
         {
            burialDataSource.Publish(burialObs);
            observations.Add(PipelaySources.SurveyBurial, burialObs);
         }

         // Position is the one quantity whose CanPublish flag is checked directly here, and it
         // also needs both coordinates to be valid.
         if (imcaSentence.CanPublishPositionData && imcaSentence.Latitude.IsValid && imcaSentence.Longitude.IsValid)
         {
            // PositionStdDev is used for both horizontal uncertainties.
            geographic2DDataSource.Publish(imcaSentence.ActualSystemTime, imcaSentence.Latitude, imcaSentence.Longitude, imcaSentence.PositionStdDev, imcaSentence.PositionStdDev);
            // The same values are turned into an input observation with Area.Zero and then into
            // its working form, and both go into the compound observation.
            var geographic2DInput    = geographic2DDataSource.GetInput(imcaSentence.ActualSystemTime, imcaSentence.Latitude, imcaSentence.Longitude, imcaSentence.PositionStdDev, imcaSentence.PositionStdDev, Area.Zero);
            var geographic2DWorking  = geographic2DDataSource.GetWorking(geographic2DInput);
            observations.Add(PipelaySources.SurveyPositionInput, geographic2DInput);
            observations.Add(PipelaySources.SurveyPositionWorking, geographic2DWorking);
         }

         // Auxiliary strings are passed on only when the list exists and has items.
         if (imcaSentence.AuxiliaryDataStrings != null && imcaSentence.AuxiliaryDataStrings.Any())
         {
            AuxiliaryInterpreter.HandleData(imcaSentence.ActualSystemTime, imcaSentence.AuxiliaryDataStrings.ToList());
         }

         // Stored even when the sentence was flagged as stale, so the next comparison is always
         // against the sentence just before it.
         lastImcaTelemetryDataSentence = imcaSentence;

         // No compound observation is published when the sentence yielded none.
         if(observations.Keys.Any())
         {
            var obs = new CompoundObservation(imcaSentence.ActualSystemTime, observations);
            compoundObservationDataSource.Publish(obs);
         }
      }
   }
}
