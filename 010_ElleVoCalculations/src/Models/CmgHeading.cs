/*
 * Derives a course-made-good heading from successive 2D position fixes pushed by a geographic
 * provider. The provider's Updated event only records the newest fix. Each DoSimulation call
 * compares that fix with the one kept from the previous call, smooths the north and east
 * differences, and returns a heading only when the implied speed reaches the threshold. The kept
 * fix is cleared whenever the incoming observation source changes, so no difference is ever taken
 * across two sources.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Filters;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
   public class CmgHeading : ISimulationStrategy<HeadingObservation>
   {
      public const string TypeName = "CMG";

      private static readonly Length MinCmgDistance = Length.FromMetres(0.01);
      private static readonly Speed MinCmgSpeedThreshold = Speed.FromMetersPerSecond(0.2);

      private Guid observationSourceId;
      private Geographic2DObservation currentGeographic2DObs;
      private Geographic2DObservation prevGeographic2DObs;

      public CmgHeading()
      {
         FilterStrategy = new EMAFilterStrategy(10);
      }

      /// <summary>
      /// The XML content is not read; only the default filter from the parameterless constructor is
      /// set up.
      /// </summary>
      public CmgHeading(XElement xElement) : this()
      {
      }

      public XElement ToXElement(XName name)
      {
         // Only version and type are written, which matches the constructor that reads nothing
         // back.
         return new XElement(name, new XAttribute("Version", "1.0"), new XAttribute("Type", TypeName));
      }

      public string Name => "CMG Heading";
      private IFilterStrategy FilterStrategy { get; set; }

      /// <summary>
      /// Each axis has its own exponential moving-average filter. The speed test and the heading
      /// therefore both use smoothed differences rather than the raw jump between two fixes.
      /// </summary>
      readonly IFilterStrategy deltaLatFilter = new EMAFilterStrategy(10);
      readonly IFilterStrategy deltaLonFilter = new EMAFilterStrategy(10);

      private ObservationProvider<Geographic2DObservation> geographic2DDataProvider;
      public ObservationProvider<Geographic2DObservation> Geographic2DDataProvider
      {
         get { return this.geographic2DDataProvider; }
         set
         {
            // An equal instance is skipped so the handler is never attached twice, and the old
            // provider is detached before the new one is attached.
            if (this.geographic2DDataProvider != value)
            {
               if (this.geographic2DDataProvider != null)
               {
                  this.geographic2DDataProvider.Updated -= OnGeographic2DDataProviderUpdated;
               }

               this.geographic2DDataProvider = value;

               if (this.geographic2DDataProvider != null)
               {
                  this.geographic2DDataProvider.Updated += OnGeographic2DDataProviderUpdated;
               }
            }
         }
      }

      private void OnGeographic2DDataProviderUpdated(object sender, Common.Events.EventArgs<CorrectedObservation<Geographic2DObservation>> e)
      {
         // A fix from a different source drops the baseline, so the next DoSimulation only stores
         // a new baseline and returns null.
         if (this.observationSourceId != e.Value.ObservationSourceId)
         {
            this.observationSourceId = e.Value.ObservationSourceId;
            this.prevGeographic2DObs = null;
         }

         this.currentGeographic2DObs = e.Value.Observed;
      }

      public SaveableViewModelBase ViewModel => null;

      public HeadingObservation DoSimulation(TimeSpan elapsed)
      {
         HeadingObservation observation = null;

         try
         {
            // On the first call, or when no new fix arrived (same instance), nothing is computed
            // and the current fix simply becomes the baseline.
            if (this.prevGeographic2DObs != null && this.currentGeographic2DObs != this.prevGeographic2DObs)
            {
               var deltaTime = this.currentGeographic2DObs.SystemTime - this.prevGeographic2DObs.SystemTime;

               // Fixes with no time between them return null without moving the baseline; speed is
               // divided by the total elapsed seconds.
               if (deltaTime.TotalSeconds == 0)
               {
                  return observation;
               }

               double metersPerDegreeLat = 0;
               double metersPerDegreeLon = 0;

               Geodesy.Instance.Working.MetersPerDegree(currentGeographic2DObs.Geographic2D.Lat.DecimalDegrees, ref metersPerDegreeLat, ref metersPerDegreeLon);
               var deltaGeo = currentGeographic2DObs.Geographic2D - prevGeographic2DObs.Geographic2D;

               var deltaLat = deltaLatFilter.Filter(deltaGeo.Lat.DecimalDegrees / metersPerDegreeLat);
               var deltaLon = deltaLonFilter.Filter(deltaGeo.Lon.DecimalDegrees / metersPerDegreeLon); 
               
               // Speed is the horizontal distance of the smoothed differences divided by the
               // seconds between the fixes. For example, 1 metre over 2 seconds gives 0.5 m/s,
               // which passes the 0.2 m/s threshold.
               var dist = Length.HorizontalDistance(deltaLat, deltaLon) / deltaTime.TotalSeconds;
               var speed = new Speed(dist, SpeedUnit.MetersPerSecond);

               Angle heading = Angle.Invalid;
               if (speed >= MinCmgSpeedThreshold)
               {
                  // Atan2 takes the east difference first and the north difference second, which
                  // gives a bearing clockwise from north. A purely eastward change gives 90° and a
                  // purely southward change gives 180°.
                  heading = Angle.FromRadians(Math.Atan2(deltaLon, deltaLat)).NormalizePositive();
               }
               else
               {
                  // Returning here skips the baseline update below. Slow movement is then measured
                  // against the older fix on later calls until it clears the threshold.
                  return null;
               }

               // The heading is stamped with the current system time, not with the time of either
               // fix.
               observation = new HeadingObservation(TimeController.SystemNow, heading);
            }

            // This is reached after a heading is produced, and also on the first call or when no
            // new fix arrived.
            this.prevGeographic2DObs = this.currentGeographic2DObs;
         }
         catch
         {
         }
         return observation;
      }

      
   }
}
