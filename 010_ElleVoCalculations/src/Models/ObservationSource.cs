/*
 * Base for observation sources. An observation strategy pushes readings into AddObservation
 * through its Updated delegate, and the subclass corrects or rejects each one in
 * ProcessNewObservation. Accepted readings are buffered for a few seconds, published to Raw and
 * Corrected child data sources, and announced through NewObservation. Changes to validity,
 * staleness, usage and activity are published as boolean observations by a status data source. In
 * the lifecycle, OnLoaded starts a one-second staleness timer, Unload stops and disposes it, and
 * OnUnloaded detaches the strategy.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
   internal static class ObservationSourceConstants
   {
      public const int DefaultCapacity = 60;
      public static readonly TimeSpan MaxRecentTimeSpan = TimeSpan.FromSeconds(5);
      public static readonly TimeSpan MaxHistoricTimeSpan = TimeSpan.FromSeconds(15);
      public static readonly TimeSpan StaleTimeCheckInterval = TimeSpan.FromSeconds(1);
      /// <summary>
      /// A period of -1 ms is the infinite timeout, which Timer.Change treats as disabling further
      /// callbacks.
      /// </summary>
      public static readonly TimeSpan Never = TimeSpan.FromMilliseconds(-1);
      public static readonly TimeSpan DefaultMaxObservationAge = TimeSpan.FromSeconds(30);
   }

   /// <summary>
   /// DataSource for Observation Status
   /// </summary>
   internal class ObservationStatusDataSource : NavViewCore.Observations.DataSource
   {
      private readonly IObservationSource observationSource;

      /// <summary>
      /// Each child publishes one flag. The cached last values start null, so the first
      /// PublishStatusChanges publishes all four flags.
      /// </summary>
      private readonly NavViewCore.Observations.DataSource<BooleanObservation> isUsedDataSource;
      private readonly NavViewCore.Observations.DataSource<BooleanObservation> isActiveDataSource;
      private readonly NavViewCore.Observations.DataSource<BooleanObservation> isValidDataSource;
      private readonly NavViewCore.Observations.DataSource<BooleanObservation> isStaleDataSource;

      // Cache for raw status data
      private bool? lastIsUsed;
      private bool? lastIsActive;
      private bool? lastIsValid;
      private bool? lastIsStale;

      public ObservationStatusDataSource(IObservationSource observationSource) : 
         base(UniqueName.CreateForNamespace(observationSource.Id, "Status", "Status"))
      {
         if (observationSource == null)
         {
            throw new ArgumentNullException();
         }

         this.observationSource = observationSource;
         this.isUsedDataSource = AddCacheableChild<BooleanObservation>("IsUsed", "Is Used");
         this.isActiveDataSource = AddCacheableChild<BooleanObservation>("IsActive", "Is Active");
         this.isValidDataSource = AddCacheableChild<BooleanObservation>("IsValid", "Is Valid");
         this.isStaleDataSource = AddCacheableChild<BooleanObservation>("IsStale", "Is Stale");
      }

      /// <summary>
      /// Publishes only the flags that differ from their last published value and updates the
      /// cache. It then raises the source's StatusChanged once if anything changed and returns
      /// whether any flag changed.
      /// </summary>
      public bool PublishStatusChanges(TimeSpan systemTime)
      {
         bool isChanged = false;

         try
         {
            // Comparing a bool with a bool? makes the null cache count as different.
            if (this.observationSource.IsUsed != this.lastIsUsed)
            {
               this.isUsedDataSource.Publish(new BooleanObservation(systemTime, this.observationSource.IsUsed));
               this.lastIsUsed = this.observationSource.IsUsed;
               isChanged = true;
            }
            if (this.observationSource.IsActive != this.lastIsActive)
            {
               this.isActiveDataSource.Publish(new BooleanObservation(systemTime, this.observationSource.IsActive));
               this.lastIsActive = this.observationSource.IsActive;
               isChanged = true;
            }
            if (this.observationSource.IsValid != this.lastIsValid)
            {
               this.isValidDataSource.Publish(new BooleanObservation(systemTime, this.observationSource.IsValid));
               this.lastIsValid = this.observationSource.IsValid;
               isChanged = true;
            }
            if (this.observationSource.IsStale != this.lastIsStale)
            {
               this.isStaleDataSource.Publish(new BooleanObservation(systemTime, this.observationSource.IsStale));
               this.lastIsStale = this.observationSource.IsStale;
               isChanged = true;
            }

            if (isChanged)
            {
               this.observationSource.NotifyStatusChanged();
            }
         }
         catch (Exception) { }

         return isChanged;
      }
   }

   public abstract class ObservationSource<T> : IObservationSource<T>
      where T : Observation
   {
      private readonly NavViewCore.Observations.DataSource<T> correctedDataSource;
      private readonly NavViewCore.Observations.DataSource<T> rawDataSource;
      private readonly ObservationStatusDataSource statusDataSource;
      
      protected ObservationSource(Guid id, IObservationStrategy<T> observationStrategy)
      {
         ObservationStrategy = observationStrategy;
         // Assigning, rather than adding, replaces any earlier handler, so the strategy feeds only
         // this source.
         observationStrategy.Updated = AddObservation;

         Id = id;
         DataSource = NavViewCore.Observations.DataSourceFactory.Create(this);
         correctedDataSource = DataSource.AddChild<T>("Corrected", "Corrected", "Observation with translation and/or C-O applied.");
         rawDataSource = DataSource.AddChild<T>("Raw", "Raw", "Incoming observation with no corrections applied");
         ComparisonDataSource = DataSource.AddChild("Comparison", "Comparison");
         // The status source is created after DataSource so it can be added as its child, and it
         // reads this source's flags on each publish.
         statusDataSource = new ObservationStatusDataSource(this);
         DataSource.AddChild(statusDataSource);
         RecentData = new ConcurrentQueue<CorrectedObservation<T>>();

         // Sources start as used with a 30-second maximum age; FromXElement may override both.
         IsUsed = true;
         MaxAge = ObservationSourceConstants.DefaultMaxObservationAge;
      }

      public abstract CorrectedObservation<T> ProcessNewObservation(T item);

      public abstract void SetBaseObservation(T value);
      public NavViewCore.Observations.DataSource ComparisonDataSource { get; }

      #region IObservationSource<T> Implementation

      public Guid Id { get; set; }

      public virtual string Name => ObservationStrategy.Name;
      public virtual string Description => ObservationStrategy.Name;

      // Setting whether to show the data source as calculated data instead of raw data in plot view
      public bool PlotCalcView { get; set; }

      // Indicates the priority order of the ObservationSources
      public int PriorityIndex { get; set; }

      /// <summary>
      /// The IsUsed and IsActive setters publish nothing. Their changes appear at the next status
      /// publish, which follows an IsValid or IsStale change or an accepted observation.
      /// </summary>
      public bool IsUsed { get; set; }

      private bool isValid;
      public bool IsValid
      {
         get { return this.isValid; }
         set
         {
            // Only a real change writes a trace line and publishes status, so repeated equal
            // assignments are silent.
            if (this.isValid != value)
            {
               this.isValid = value;
               Trace.WriteLine(this.Name + " is " + (this.isValid ? "valid" : "invalid"));
               this.statusDataSource.PublishStatusChanges(TimeController.SystemNow);
            }
         }
      }

      public bool IsActive { get; set; }

      /// <summary>
      /// Age of observation for which it will be considered stale. IsStale flag will be set to
      /// true if observation is older than the Max Age
      /// </summary>
      public TimeSpan MaxAge { get; set; }

      private bool isStale;
      public bool IsStale
      {
         get { return this.isStale; }
         set
         {
            // The same change-only rule as IsValid applies, with the status timestamped by the
            // current system time.
            if (this.isStale != value)
            {
               this.isStale = value;
               Trace.WriteLine(this.Name + " is " + (this.isStale ? "stale" : "no longer stale"));
               this.statusDataSource.PublishStatusChanges(TimeController.SystemNow);
            }
         }
      }

      public IObservationStrategy<T> ObservationStrategy { get; }

      public NavViewCore.Observations.DataSource DataSource { get; }

      public CorrectedObservation<T> CurrentObservation { get; protected set; }

      public ConcurrentQueue<CorrectedObservation<T>> RecentData { get; }

      public NavViewCore.Observations.DataSource<T> CorrectedDataSource => correctedDataSource;
      public NavViewCore.Observations.DataSource<T> RawDataSource => rawDataSource;

      protected void AddObservation(T item)
      {
         if (item == null)
         {
            return;
         }

         // Staleness is judged on the raw reading before correction, even if that reading is then
         // rejected.
         UpdateIsStale(item);

         var corrected = ProcessNewObservation(item);
         // A null result from ProcessNewObservation means the reading is rejected; it is neither
         // buffered nor published, and CurrentObservation keeps the last accepted reading.
         if (corrected == null)
         {
            return;
         }

         this.CurrentObservation = corrected;
         RecentData.Enqueue(this.CurrentObservation);

         // Keep only the most recent 5 seconds (of data) in the queue
         CorrectedObservation<T> dummy;
         // Trimming is measured from the incoming reading's time. With a new reading at 20 s, an
         // entry at 14.9 s (5.1 s older) is removed, while one at 15.0 s (exactly 5 s) stays.
         while (RecentData.TryPeek(out dummy) && item.SystemTime - dummy.SystemTime > ObservationSourceConstants.MaxRecentTimeSpan)
         {
            // TryDequeue can fail if another thread emptied the queue after TryPeek, and the loop
            // then stops instead of spinning.
            if (!RecentData.TryDequeue(out dummy))
            {
               break;
            }
         }

         // Corrected is published before raw, and both are published before subscribers are
         // notified.
         this.correctedDataSource.Publish(this.CurrentObservation.Corrected);
         this.rawDataSource.Publish(this.CurrentObservation.Observed);
         
         // Do last since this will trigger caching
         NotifyNewObservation(this.CurrentObservation);
         // Status uses the observation's own time rather than the clock.
         statusDataSource.PublishStatusChanges(this.CurrentObservation.SystemTime);
      }

      protected virtual void UpdateIsStale(T observation)
      {
         if (observation != null)
         {
            // Age is measured against the current system time. With MaxAge 30 s and the clock at
            // 100 s, a reading at 69 s is 31 s old and stale, while one at 70 s is exactly 30 s
            // old and not stale.
            this.IsStale = TimeController.SystemNow - observation.SystemTime > this.MaxAge;
         }
      }
      #endregion

      #region Event Notifications
      public event EventHandler<EventArgs> StatusChanged;

      public void NotifyStatusChanged()
      {
         // Copying the handler to a local means an unsubscribe between the null check and the call
         // cannot leave a null delegate.
         var handler = StatusChanged;
         if (handler != null)
         {
            // A throwing subscriber is ignored so the publishing path continues.
            try
            {
               handler(this, EventArgs.Empty);
            }
            catch (Exception) { }
         }
      }

      public event EventHandler<Common.Events.EventArgs<CorrectedObservation<T>>> NewObservation;

      private void NotifyNewObservation(CorrectedObservation<T> item)
      {
         var handler = NewObservation;
         if (handler != null)
         {
            try
            {
               handler(this, new Common.Events.EventArgs<CorrectedObservation<T>>(item));
            }
            catch (Exception) { }
         }
      }
      #endregion

      #region XML Serialization

      public virtual XElement ToXElement(XName name)
      {
         // Id, Name and Strategy are written but not read by FromXElement; ElevationSourceFactory
         // reads Id and Strategy itself before calling it.
         return new XElement(name,
             new XAttribute("Version", "1.0"),
             new XAttribute("Id", this.Id),
             new XElement("Name", this.Name),
             new XElement("PriorityIndex", this.PriorityIndex),
             new XElement("IsUsed", this.IsUsed),
             new XElement("MaxAge", this.MaxAge),
             new XAttribute("PlotCalcView", this.PlotCalcView),
             this.ObservationStrategy.ToXElement("Strategy"));
      }

      public virtual void FromXElement(XElement xElement)
      {
         // These explicit XElement casts throw if PriorityIndex, IsUsed or MaxAge is missing,
         // while PlotCalcView is passed false as its default.
         this.PriorityIndex = (int)xElement.Element("PriorityIndex");
         this.IsUsed = (bool)xElement.Element("IsUsed");
         this.MaxAge = (TimeSpan)xElement.Element("MaxAge");
         this.PlotCalcView = xElement.GetAttributeValue("PlotCalcView", false);
      }
      #endregion

      #region ILoadable implementation

      public virtual void Load()
      {
         this.ObservationStrategy.Load();
      }

      public virtual void OnLoaded()
      {
         this.ObservationStrategy.OnLoaded();
         // The check runs on a thread-pool thread every second after a one-second delay. A source
         // whose feed stops therefore still turns stale without any new readings.
         this.staleTimer = new Timer(OnCheckStaleData);
         this.staleTimer.Change(ObservationSourceConstants.StaleTimeCheckInterval, ObservationSourceConstants.StaleTimeCheckInterval);
      }

      public virtual void Unload()
      {
         this.ObservationStrategy.Unload();

         if (this.staleTimer != null)
         {
            // Callbacks are stopped before disposal, and the field is cleared so a second Unload
            // does nothing.
            this.staleTimer.Change(ObservationSourceConstants.Never, ObservationSourceConstants.Never);
            this.staleTimer.Dispose();
            this.staleTimer = null;
         }
      }

      public virtual void OnUnloaded()
      {
         this.ObservationStrategy.OnUnloaded();
         // Clearing the delegate stops the strategy from feeding AddObservation after unloading.
         this.ObservationStrategy.Updated = null;
      }

      private Timer staleTimer;

      private void OnCheckStaleData(object state)
      {
         // CurrentObservation is read once into a local because AddObservation may replace it from
         // another thread.
         var observation = this.CurrentObservation;

         if (observation == null)
         {
            return;
         }

         UpdateIsStale(observation.Observed);
      }
      #endregion
   }
}
