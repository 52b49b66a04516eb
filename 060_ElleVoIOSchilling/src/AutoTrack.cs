/*
 * Sends a $NAVIPAC steering sentence out on a timer, built from the latest point-to-route tracking
 * result of one chosen guidance calculation. UpdateConfig copies the config, looks up the
 * PointToRouteGuidance with the configured Id across all guidance services, and starts or stops
 * the timer. The Guidance setter subscribes to that calculation's Updated event, and the handler
 * caches its tracking data in ptr. OnTick reads ptr on a thread-pool thread and formats distance,
 * side and bearing. It writes the sentence through ISchillingWrite and counts it in the writer's
 * decode status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Schilling
{
    public class AutoTrack
    {
        readonly IEnumerable<IGuidanceServiceEx> guidanceServices;
        readonly ISchillingWrite writer;
        readonly Timer timer;

        public AutoTrack(AutoTrackConfig config, IEnumerable<IGuidanceServiceEx> guidanceServices, ISchillingWrite writer)
        {
            // The timer is created stopped, with infinite due time and period. It must exist
            // before UpdateConfig runs below, because UpdateConfig calls timer.Change.
            timer = new Timer(OnTick, null, Timeout.Infinite, Timeout.Infinite);
            this.guidanceServices = guidanceServices;
            this.writer = writer;
            UpdateConfig(config);
        }

        PointToRouteGuidance guidance;

        public PointToRouteGuidance Guidance
        {
            get => guidance;
            set
            {
                if (guidance != null)
                {
                    guidance.Updated -= OnUpdated;
                }

                guidance = value;
                // Clearing the cached tracking data means ticks write nothing until the new
                // calculation raises Updated, instead of sending data from the previous one.
                ptr = null;

                if (guidance != null)
                {
                    guidance.Updated += OnUpdated;
                }
            }
        }

        private PointToRouteTracking ptr;

        void OnUpdated(object sender, EventArgs e)
        {
            // Only the reference is stored here. OnTick copies it to a local first, so one tick
            // works on a single snapshot even if an update replaces ptr during the tick.
            ptr = guidance.PointToRouteTracking;
        }

        void OnTick(object state)
        {
            try
            {
                var data = ptr;
                if (data == null) return;

                // Only the magnitude is sent; the sign becomes the L/R field instead. For example,
                // an offset of -1.23456 m gives "1.235" and steering right.
                string distance = Math.Abs(data.SegmentTrackingData.OffSegmentDistance.Metres).ToString("0.000", CultureInfo.InvariantCulture);

                Angle bearing = data.SegmentTrackingData.ForwardBearing;
                string bearingString = bearing.DecimalDegrees.ToString("0.000", CultureInfo.InvariantCulture);

                // A positive offset means steer left. Zero or negative means steer right.
                bool steeringLeft = data.SegmentTrackingData.OffSegmentDistance.Metres > 0;

                if (Config.Inverse)
                {
                    // steer the required alternative direction
                    steeringLeft = !steeringLeft;

                    // Both the side and the bearing flip together. The bearing becomes the inverse
                    // of the forward bearing, normalized to its positive range.
                    bearing = data.SegmentTrackingData.ForwardBearing.Inverse().NormalizePositive();
                    bearingString = bearing.DecimalDegrees.ToString("0.000", CultureInfo.InvariantCulture);
                }

                string leftOrRight = steeringLeft ? "L" : "R";

                // Field order is distance, L or R, the literal M, bearing, then Config.Source.
                // NmeaSentence.AppendChecksum adds the checksum, and CRLF ends the line.
                string navipacString = NmeaSentence.AppendChecksum($"$NAVIPAC,{distance},{leftOrRight},M,{bearingString},{Config.Source}") + "\r\n";

                writer.Write(navipacString);

                // As this is outgoing data, it is not counted in IoStrategy.DataTransport.RawDataReceived
                writer.DecodeStatus.Sentences++;
                writer.DecodeStatus.PetTheDog();
            }
            catch (Exception)
            {
                // Any failure in a tick is only traced. The timer keeps running, so the next tick
                // tries again.
                Trace.WriteLine("Error outputting schilling data");
            }
        }

        public AutoTrackConfig Config { get; private set; }

        public void UpdateConfig(AutoTrackConfig config)
        {
            // A copy is stored, so later edits to the caller's object do not change the running
            // settings.
            Config = new AutoTrackConfig(config);

            // Output runs only when the config is enabled and has a non-empty calculation Id.
            // Otherwise the guidance is cleared and the timer stops.
            if (Config.IsEnabled && Config.GuidanceCalculationId != Guid.Empty)
            {
                foreach (var navCalcService in guidanceServices)
                {
                    foreach (var calc in navCalcService.Items.OfType<PointToRouteGuidance>())
                    {
                        // There is no break, so if several calculations share the Id, the last one
                        // found wins. If none match, Guidance keeps its previous value.
                        if (calc.Id == Config.GuidanceCalculationId)
                        {
                            Guidance = calc;
                        }
                    }
                }

                // The interval is clamped to 0.2–60 s, so 0.05 s becomes 0.2 s. It serves as both
                // due time and period, so the first sentence goes out one interval after enabling.
                var ts = Config.UpdateInterval.Clamp(TimeSpan.FromSeconds(0.2), TimeSpan.FromSeconds(60));
                timer.Change(ts, ts);
            }
            else
            {
                Guidance = null;
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }
    }
}
