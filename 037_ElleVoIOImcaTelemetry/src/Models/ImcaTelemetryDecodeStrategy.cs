/*
 * Decodes text telemetry sentences and routes each one to the ReceiveReport whose Descriptor
 * matches it. UpdateConfig matches the live reports against a ReceiveConfig by Id, adding,
 * removing, renaming and updating reports to fit. Decode reads Config, so UpdateConfig has to be
 * called before the first Decode. When auto-detect is on, an unknown descriptor is parked in
 * potentialNewItems on its first sighting and becomes a report on its second. A timer drops parked
 * descriptors that are not seen again in time.
 */
using System;
using ElleVo.Common.Extensions;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Interfaces;
using ElleVo.IO.ImcaTelemetry.DataSentences;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.ImcaTelemetry.Models
{
   internal class ImcaTelemetryDecodeStrategy : IDisposable
   {
      /// <summary>
      /// Keyed by Descriptor, not Id, so a rename has to move the entry to a new key.
      /// </summary>
      private readonly ConcurrentDictionary<string, ReceiveReport> reports;
      /// <summary>
      /// Descriptors seen once and not yet promoted, with the TimeController.SystemNow value from
      /// when they were first parked.
      /// </summary>
      private readonly ConcurrentDictionary<string, TimeSpan> potentialNewItems;
      /// <summary>
      /// Created in the constructor and started with CleanupPeriod as both due time and period;
      /// Dispose stops it.
      /// </summary>
      private readonly Timer cleanupTimer;
      private static readonly TimeSpan CleanupPeriod = TimeSpan.FromSeconds(60);

      /// <summary>
      /// Most recent handled sentence that carried a message field, used to fill sentences that
      /// arrive without one.
      /// </summary>
      private ImcaTelemetryDataSentence lastImcaMessageWithAMessage = null;

      public ReceiveConfig Config { get; private set; }
      public DataSource DataSource { get; internal set; }
      public event EventHandler<EventArgs> ConfigChanged;

      /// <summary>
      /// CRS for incoming latitude and longitude; WGS84 until ApplyConfig finds the configured
      /// code.
      /// </summary>
      private IGeographic2DCrs instrumentGeographic2DCrs;

      public ImcaTelemetryDecodeStrategy(IUniqueName parent, string category)
      {
         // The category id is derived from the parent's Id and the category name.
         var categoryId = GuidUtility.Create(parent.Id, category);
         DataSource     = DataSourceFactory.Create(new UniqueCategory(category, categoryId));

         instrumentGeographic2DCrs = Geodesy.Instance.WGS84;
         reports = new ConcurrentDictionary<string, ReceiveReport>();
         potentialNewItems = new ConcurrentDictionary<string, TimeSpan>();
         lastImcaMessageWithAMessage = null;
         cleanupTimer = new Timer(OnCleanupTimerTick);
         cleanupTimer.Change(CleanupPeriod, CleanupPeriod);
      }

      public void NotifyConfigChanged()
      {
         // The handler is copied to a local so the null check and the call see the same delegate.
         var handler = ConfigChanged;

         try
         {
            // Exceptions thrown by subscribers are swallowed, so Decode, which calls this after
            // auto-adding a report, carries on.
            handler?.Invoke(this, EventArgs.Empty);
         }
         catch
         {
         }
      }

      public void UpdateConfig(ReceiveConfig config)
      {
         // Config still holds the old settings while ApplyConfig runs and is replaced only
         // afterwards.
         ApplyConfig(config);
         Config = config;
      }

      private void ApplyConfig(ReceiveConfig config)
      {
         // Falls back to WGS84 when no known system has the configured code.
         instrumentGeographic2DCrs = Geodesy.Instance.Geographic2DSystems
                                             .FirstOrDefault(i => i.CrsCode == config.GeographicCrsCode)
                                    ?? Geodesy.Instance.WGS84;

         // find reports that need to be removed or updated
         var joined = reports.Values.FullOuterJoin(config.Reports, (i, o) => i.Id == o.Id)
                             .ToList();

         // In each pair, i is a live report and o is a config entry; a null side means that Id
         // exists on only one side.
         foreach (var (i, o) in joined)
         {
            if (i == null)
            {
               // add missing Report
               AddReport(o);
            }
            else if (o == null)
            {
               // Remove reports that are no longer in config
               RemoveReport(i);
            }
            else
            {
               // name has changed
               if (o.Descriptor != i.Descriptor)
               {
                  // i.Descriptor still returns the old name here because i.UpdateConfig runs
                  // below, and that order is what lets the old key be found.
                  reports.TryRemove(i.Descriptor, out _);
                  reports.TryAdd(o.Descriptor, i);
               }

               // Runs after the CRS lookup above, so each existing report receives the newly
               // chosen CRS.
               i.UpdateConfig(o, instrumentGeographic2DCrs);
            }
         }
      }

      private void AddReport(ReceiveReportConfig config)
      {
         var report = new ReceiveReport(config, instrumentGeographic2DCrs);
         // If the descriptor is already taken, TryAdd returns false and the new report is not
         // attached to DataSource.
         if (reports.TryAdd(report.Descriptor, report))
         {
            DataSource.AddChild(report.DataSource);
         }
      }

      private void RemoveReport(ReceiveReport report)
      {
         if (reports.TryRemove(report.Descriptor, out var report1))
         {
            DataSource.RemoveChild(report1.DataSource);
         }
      }

      /// <summary>
      /// Removing entries while enumerating is allowed on a ConcurrentDictionary. An entry goes
      /// once its age reaches CleanupPeriod at a tick, so it lasts 60 to about 120 s. For example,
      /// an entry parked 10 s after a tick is 50 s old at the next tick and is removed at the one
      /// after.
      /// </summary>
      private void OnCleanupTimerTick(object state)
      {
         var now = TimeController.SystemNow;

         foreach (var kvp in potentialNewItems)
         {
            if (now - kvp.Value >= CleanupPeriod)
            {
               potentialNewItems.TryRemove(kvp.Key, out _);
            }
         }
      }

      /// <summary>
      /// Returns true for any sentence with a non-zero message time, whether or not a report took
      /// it.
      /// </summary>
      public bool Decode(TimeSpan systemTime, byte[] data, string message)
      {
         var delimiterChars    = new[] { ',', '*' };
         // Splitting on '*' as well as ',' puts the text after the asterisk into its own field.
         var imcaTelemetryBits = message.Split(delimiterChars);
         // Starts with the configured fixed latency, which is replaced below when the sentence
         // time is used.
         var imcaSentence      = new ImcaTelemetryDataSentence(systemTime, imcaTelemetryBits) { Latency = Config.Latency, Data = data};

         // Sentences without a message time (read as midnight) are rejected and return false.
         if (imcaSentence.ImcaMessageTime.TotalSeconds > 0)
         {
            if (Config.UseSentenceTime)
            {
               // Latency is recomputed from the gap between the system time and the time carried
               // in the sentence.
               imcaSentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, imcaSentence.ImcaMessageTime);
            }

            var handled = false;
            if (reports.TryGetValue(imcaSentence.Descriptor, out var report))
            {
               report.Publish(imcaSentence, Config.ShouldRejectStaleData);
               handled = true;
            }

            // The current registered reports did not handle
            else if (Config.AutoDetectMessages)
            {
               // A second sighting while the descriptor is still parked turns it into a report.
               if (potentialNewItems.TryGetValue(imcaSentence.Descriptor, out _))
               {
                  // this is a new item - add and hook it up in our transmit decoder
                  var config = ReceiveReportConfig.CreateForDescriptor(imcaSentence.Descriptor);
                  // The entry is added to Config.Reports so that a later UpdateConfig with this
                  // config finds the report in the join and keeps it.
                  Config.Reports.Add(config);
                  AddReport(config);
                  NotifyConfigChanged();
               }
               else
               {
                  // this new reported item needs to hang around for X time before we add it (in case of trash data)
                  potentialNewItems.TryAdd(imcaSentence.Descriptor, TimeController.SystemNow);
               }
               // A parked sentence also counts as handled, so it still takes part in the
               // message-field tracking below.
               handled = true;
            }

            if (handled)
            {
               //assume the message for second only updates hit at that second
               if (imcaSentence.HasMessageField())
               {
                  // A sentence with its own message field becomes the new source for the sentences
                  // that follow.
                  lastImcaMessageWithAMessage = imcaSentence;
               }
               else if(lastImcaMessageWithAMessage != null)
               {
                  // This fills the field only after report.Publish has already received the
                  // sentence.
                  imcaSentence.UpdateMessageField(lastImcaMessageWithAMessage);
               }
            }

            return true;
         }

         return false;
      }

      public void Dispose()
      {
         cleanupTimer?.Dispose();
      }
   }
}
