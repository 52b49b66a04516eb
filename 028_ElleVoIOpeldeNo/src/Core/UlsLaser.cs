/*
 * Implements the ULS laser device by pairing a UDP channel on loopback port 4200 with a transport
 * built by the model-specific Uls500Laser, whose data source is nested under the device's own.
 * Each received chunk goes to that specialization for decoding, while DecodeStatus counts
 * successes and failures and records liveness. Load forwards the specialization's
 * ConfigurationChanged to the device, OnLoaded starts a background consumer for a task queue, and
 * OnUnloaded completes that queue. Workspace load and unload add and remove a ribbon button that
 * opens, or reuses, a waterfall tool pane bound to this device.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.LocalizedResources;
using ElleVo.Framework.Results;
using ElleVo.Framework.Services;
using ElleVo.IO._peldeNo.ULS500;
using ElleVo.IO._peldeNo.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.IO._peldeNo.Core
{
    class UlsLaser : Device
    {
        /// <summary>
        /// Set once in the constructor; transports, decoding, cleanup and the telegram data source
        /// all come from it.
        /// </summary>
        private IUlsLaserSpecialization ulsMessageSpecialization;
        /// <summary>
        /// Created in OnLoaded and drained by ProcessTaskQueue on one background thread, so queued
        /// tasks run one at a time in order.
        /// </summary>
        private BlockingCollection<Task> taskQueue;
        /// <summary>
        /// Null while no button is on the ribbon; AddWaterFallButton uses it to avoid adding a
        /// second one.
        /// </summary>
        private ButtonData waterfallStatusButton;

        public UlsLaser(Guid id) : base(id)
        {
            Name = "ULS Laser";
            // Expected gap between decodes; each successful decode in HandleReceivedDeviceData
            // calls PetTheDog.
            DecodeStatus.ExpectedUpdateInterval = TimeSpan.FromSeconds(5);

            // CreateTransport is passed as a method group, so it reads ulsMessageSpecialization
            // when the strategy calls it, not at this point.
            IoStrategy = new IoStrategy(
                GuidUtility.Create(id, "IO"), 
                () => Name, 
                () => new UdpIOChannel(new IPEndPoint(IPAddress.Loopback, 4200)),
                CreateTransport,
                RawFileFormat.Sbf);
            
            ulsMessageSpecialization = new Uls500Laser(this);
            
            // Nests the specialization's data source, which holds the LAS telegram child, under
            // the device's own.
            DataSource.AddChild(ulsMessageSpecialization.DataSource);
        }

        #region Device overrides

        public override XElement ConfigToXElement(XElement element)
        {
            // Writes only a version attribute; ConfigFromXElement reads nothing back.
            element.Add(new XAttribute("Version", "1.0"));
            return element;
        }

        public override void ConfigFromXElement(XElement element)
        {
        }

        private StreamDataTransport CreateTransport(IOChannel ioChannel)
        {
            return ulsMessageSpecialization.CreateTransport(ioChannel.StreamResource);
        }

        public override ResourceDictionary Resources => null;

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        #endregion

        public IUlsLaserSpecialization UlsLaserSpecialization => ulsMessageSpecialization;

        /// <summary>
        /// Blocks until a task is queued and runs it on this thread; the loop returns once
        /// CompleteAdding was called and the queue is empty. RunSynchronously throws if a task was
        /// already started.
        /// </summary>
        private void ProcessTaskQueue()
        {
            foreach (var task in taskQueue.GetConsumingEnumerable())
            {
                task.RunSynchronously();
            }
        }
        
        /// <summary>
        /// A chunk counts as a decoded sentence only if HandleStreamingTelegram returns; any
        /// exception is counted and not rethrown, so one bad chunk neither stops the stream nor
        /// updates LastDecodeSysTime.
        /// </summary>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            try
            {
                ulsMessageSpecialization.HandleStreamingTelegram(e);
                DecodeStatus.Sentences++;
                DecodeStatus.LastDecodeSysTime = e.SysTime;
                DecodeStatus.PetTheDog();
            }
            catch (Exception)
            {
                DecodeStatus.Exceptions++;
            }
        }

        public override void Load()
        {
            ulsMessageSpecialization.ConfigurationChanged += (o, e) =>
            {
                NotifyConfigurationChanged();
            };
            base.Load();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Created here rather than in the constructor; OnUnloaded calls CompleteAdding on it,
            // so it expects OnLoaded to have run first.
            taskQueue = new BlockingCollection<Task>();
            Task.Run(() => ProcessTaskQueue());
        }

        public override void OnUnloaded()
        {
            // Lets ProcessTaskQueue finish any tasks still queued and then end.
            taskQueue.CompleteAdding();
            ulsMessageSpecialization.Cleanup();
            base.OnUnloaded();
        }


        public override void LoadWorkspace(bool loadingProject)
        {
            AddWaterFallButton();
        }

        public override void UnloadWorkspace(bool unloadingProject)
        {
            RemoveWaterfallButton();
            // On a project unload only the button is removed; the waterfall pane is closed only
            // when the workspace alone unloads.
            if (unloadingProject)
            {
                return;
            }
            RemoveWaterfallStatusView();
        }

        private void AddWaterFallButton()
        {
            try
            {
                var ribbon = IoC.Get<IRibbon>();
                var deviceGroup = ribbon.FindOrCreateGroup(Strings.View, "Waterfall", 0);

                // The button is built once; later calls only refresh its label so a renamed device
                // shows its new name.
                if (waterfallStatusButton == null)
                {
                    waterfallStatusButton = new ButtonData
                    {
                        Label = Name + " Waterfall",
                        Command = new DelegateResultCommand(AddWaterFallView),
                        SmallImageSource =
                            new ElleVo.ResourceLibrary.Fonts.IconGraph().GetImageSource(),
                        LargeImageSource =
                            new ElleVo.ResourceLibrary.Fonts.IconGraph().GetImageSource(),
                        ToolTipTitle = "Add Waterfall"
                    };
                    deviceGroup.ControlDataCollection.Add(waterfallStatusButton);
                }
                else
                {
                    if (!waterfallStatusButton.Label.Equals(Name + " Waterfall"))
                    {
                        waterfallStatusButton.Label = Name + " Waterfall";
                    }
                }
            }
            catch (Exception ex)
            {
                // Ribbon failures are logged and swallowed so loading the workspace carries on.
                System.Diagnostics.Trace.WriteLine("Error adding status button: " + ex.Message);
            }
        }

        private void RemoveWaterfallButton()
        {
            if (waterfallStatusButton != null)
            {
                var ribbon = IoC.Get<IRibbon>();
                var waterfallStatusGroup =
                    ribbon.FindOrCreateGroup(Strings.View, "Waterfall", 0);
                if (waterfallStatusGroup != null)
                {
                    // Copied to a local because the field is cleared below, before the dispatcher
                    // runs the removal.
                    var button = waterfallStatusButton;
                    Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                    {
                        waterfallStatusGroup.ControlDataCollection.Remove(button);
                    });
                    // Cleared only when the group was found.
                    waterfallStatusButton = null;
                }
            }
        }

        public void RemoveWaterfallStatusView()
        {
            var shell = IoC.Get<IShell>();
            if (shell?.ActiveItem != null)
            {
                // Matches both type and DeviceId, so only this laser's pane closes when several
                // lasers have panes open.
                var waterfallStatusView = shell.ActiveItem.Tools.FirstOrDefault(i => i.GetType() == typeof(WaterFallToolViewModel) && (i as WaterFallToolViewModel)?.DeviceId == Id);
                waterfallStatusView?.TryClose();
            }
        }

        #region Micro Results

        /// <summary>
        /// Command of the ribbon button; yields one Show.Tool result for the pane.
        /// </summary>
        private IEnumerable<IResult> AddWaterFallView()
        {
            // Reuses this laser's open waterfall pane; otherwise a new one is
            // bound to this laser.
            var waterfallView =
                IoC.Get<IShell>()?.ActiveItem?.Tools.OfType<WaterFallToolViewModel>().FirstOrDefault(w => w.DeviceId == Id);

            yield return waterfallView != null
                ? Show.Tool(waterfallView)
                : Show.Tool(CreateStatusViewTool());
        }


        #endregion Results

        #region Status View
        /// <summary>
        /// Setting Laser in the initializer runs its setter, which subscribes to this laser's
        /// telegrams and starts rendering at once.
        /// </summary>
        private WaterFallToolViewModel CreateStatusViewTool()
        {
            return new WaterFallToolViewModel
            {
                Laser = this
            };
        }
        #endregion
    }
}
