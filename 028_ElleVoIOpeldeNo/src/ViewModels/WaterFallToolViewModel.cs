/*
 * Shows a waterfall of LAS telegrams from one UlsLaser in a bottom tool pane. Assigning Laser
 * subscribes an observer to that laser's telegram data source; the callback only enqueues, and a
 * background task drains the queue, turning each telegram into a scan line on the Waterfall
 * exposed through WaterFallVM. Reassigning or clearing Laser, which closing the pane does,
 * disposes the observer, completes the queue and waits for the consumer before binding anew. The
 * bound device id is saved with the layout and used on load to find the laser again.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Las;
using ElleVo.Common.Las.Core;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Framework.Services;
using ElleVo.IO._peldeNo.Core;
using ElleVo.IODevice;
using ElleVo.NavViewCore.Las.ViewModels;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO._peldeNo.ViewModels
{
    /// <summary>
    /// NonShared makes each resolve return a new instance, so each laser can have its own pane.
    /// </summary>
    [Export(typeof(WaterFallToolViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class WaterFallToolViewModel : Tool
    {
        private Waterfall waterfall;
        private UlsLaser laser;
        private WaterFallViewModel waterFallVM;
        private ObservationObserverEx<LasTelegramObservation> lasObserver;
        /// <summary>
        /// Decouples the observation callback from waterfall rendering; completed when a laser is
        /// released and replaced when the next one is bound.
        /// </summary>
        private BlockingCollection<LasTelegramObservation> lasTelegramQueue;
        private Task lasConsumer;

        public WaterFallToolViewModel()
        {
            DisplayName = "ULS500 Laser Waterfall";
            lasTelegramQueue = new BlockingCollection<LasTelegramObservation>();
        }

        public override PaneLocation PreferredLocation => PaneLocation.Bottom;
        public override double PreferredWidth => 1400;
        public override double PreferredHeight => 300;

        /// <summary>
        /// Set whenever a laser is bound and left unchanged when Laser is cleared; UlsLaser finds
        /// its pane by it and SaveState persists it.
        /// </summary>
        public Guid DeviceId { get; private set; }

        public UlsLaser Laser
        {
            get => laser;
            set
            {
                if (laser != null)
                {
                    // Order matters: disposing the observer first stops new telegrams, because
                    // TryAdd on a completed queue throws; completing then lets the consumer finish
                    // what is queued.
                    lasObserver.Dispose();
                    // After CompleteAdding the queue cannot be reopened, so a later non-null
                    // assignment replaces it with a fresh queue before starting a consumer.
                    lasTelegramQueue.CompleteAdding();
                    // Blocks the caller, the UI thread when closing, until the remaining queued
                    // telegrams are rendered.
                    Task.WaitAll(lasConsumer);
                }

                laser = value;
                if (laser != null)
                {
                    DeviceId = laser.Id;
                    StartWaterfall();
                }
            }
        }

        public WaterFallViewModel WaterFallVM
        {
            get => waterFallVM;
            set
            {
                waterFallVM = value;
                // Raised so the view rebinds to the new waterfall.
                NotifyOfPropertyChange(nameof(WaterFallVM));
            }
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // Only closing tears down the subscription and consumer; a plain deactivate leaves
                // them running.
                Laser = null;
            }

            base.OnDeactivate(close);
        }

        private void StartWaterfall()
        {
            waterfall = new Waterfall();
            // The first binding uses the constructor's queue; it is replaced only after a previous
            // release completed it.
            if (lasTelegramQueue.IsAddingCompleted)
            {
                lasTelegramQueue = new BlockingCollection<LasTelegramObservation>();
            }
            // Setting DataSource attaches the observer, which then calls OnLasTelegram for each
            // published telegram.
            lasObserver = new ObservationObserverEx<LasTelegramObservation>(OnLasTelegram)
            {
                DataSource = Laser.UlsLaserSpecialization.LasTelegramDataSource    
            };
            // Consumer runs off the UI thread; the loop ends once the queue is completed and
            // empty, and a telegram that fails to render is logged and skipped.
            lasConsumer = Task.Factory.StartNew(() =>
            {
                try
                {
                    // The queue is read once here, so this consumer stays bound to the queue
                    // current when it started.
                    foreach (var item in lasTelegramQueue.GetConsumingEnumerable())
                    {
                        try
                        {
                            var line = LasTelegramWaterfallLine.Create(item.LasTelegram);
                            // A telegram that yields no line is skipped.
                            if (line != null && waterfall != null)
                            {
                                waterfall.AddScanLine(line);
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine("Error adding waterfall scan line: " + ex.Message);
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
            // The waterfall field was assigned before the consumer started, so lines added early
            // land in the Waterfall this view model shows.
            WaterFallVM = new WaterFallViewModel()
            {
                Waterfall = waterfall
            };
        }

        private void OnLasTelegram(object sender, LasTelegramObservation telegram)
        {
            // The queue is unbounded, so TryAdd never waits and the callback thread only enqueues.
            lasTelegramQueue.TryAdd(telegram);
        }

        #region Override Tool

        public override XElement SaveState(XName name)
        {
            // Saves the last bound id even after Laser was cleared.
            return new XElement(name, new XAttribute("DeviceId", DeviceId));
        }

        public override void LoadState(XElement state)
        {
            if (state == null)
                return;
            
            // The explicit Guid conversion throws if the attribute is missing or malformed.
            var id = (Guid)state.Attribute("DeviceId");
            var deviceService = IoC.Get<IDeviceService>();
            // First throws if no device has the id; a device of another type gives null, which
            // binds nothing.
            Laser = deviceService.Devices.First(i => i.Id == id) as UlsLaser;
        }

        #endregion
    }
}
