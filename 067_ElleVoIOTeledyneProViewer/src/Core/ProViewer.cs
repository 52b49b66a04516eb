/*
 * Wraps a device data feed: it opens a TCP channel to the local machine, frames the byte stream
 * with the transport built by the ProViewer4 specialization, and hands each complete telegram to
 * that specialization for decoding. The specialization's data sources sit beneath the device's
 * own, and its settings are saved and restored inside a "Specialization" XML element. Decode
 * counters and the watchdog are updated per telegram. Configuration changes raised by the
 * specialization are forwarded as device configuration changes.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using System.Net;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Framework;
using Caliburn.Micro;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.TeledyneProViewer.ProViewerX;
using ElleVo.IO.TeledyneProViewer.ViewModels;

namespace ElleVo.IO.TeledyneProViewer.Core
{
   internal class ProViewer : Device
   {
      #region Constructor / Destructor

      public ProViewer(Guid id) :
         base(id)
      {
         Name = "BlueView ProViewer";
         // Sets the update interval the decode status expects; each successful decode in
         // HandleReceivedDeviceData calls PetTheDog.
         DecodeStatus.ExpectedUpdateInterval = TimeSpan.FromSeconds(5.0);
         // The channel factory connects to port 1152 on the loopback address, and every channel
         // gets its framing transport from CreateTransport.
         IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name,
            () => new TcpClientIOChannel(new IPEndPoint(IPAddress.Loopback, 1152)), CreateTransport, Common.Interfaces.RawFileFormat.BlueViewBoth);
         ProViewerSpecialization = new ProViewer4(this);
         ProViewerSpecialization.DataSource.CreateConfigurationContext =
            () => new ConfigureProViewer4ViewModel(ProViewerSpecialization as ProViewer4, DialogButtons.Ok | DialogButtons.Cancel);
         // Attaching the specialization's source as a child exposes its published streams under
         // this device.
         DataSource.AddChild(ProViewerSpecialization.DataSource);
      }
      
      #endregion

      public override XElement ConfigToXElement(XElement element)
      {
         element.Add(new XAttribute("Version", "1.0"));
         element.Add(ProViewerSpecialization.ToXElement("Specialization"));
         return element;
      }

      public override void ConfigFromXElement(XElement element)
      {
         ProViewerSpecialization.FromXElement(element.Element("Specialization"));
      }
      
      private StreamDataTransport CreateTransport(IOChannel ioChannel)
      {
         return ProViewerSpecialization.CreateTransport(ioChannel.StreamResource);
      }

      public override ResourceDictionary Resources
      {
         get { return null; }
      }

      public override DeviceViewModel CreateViewModel()
      {
         return new MainViewModel(this);
      }

      private BlockingCollection<Task> taskQueue;

      public IProViewerSpecialization ProViewerSpecialization { get; private set; }

      private void ProcessTaskQueue()
      {
         foreach (var task in taskQueue.GetConsumingEnumerable())
            task.RunSynchronously();
      }

      /// <summary>
      /// An exception while decoding is counted rather than rethrown, so one bad telegram leaves
      /// the sentence count, last-decode time and watchdog untouched and the stream keeps running.
      /// </summary>
      protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
      {
         try
         {
            ProViewerSpecialization.HandleStreamingTelegram(e);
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
         // Subscribed before base.Load so that specialization changes reach the device's own
         // notification.
         ProViewerSpecialization.ConfigurationChanged += (o, e) => NotifyConfigurationChanged();
         base.Load();
      }

      public override void OnLoaded()
      {
         base.OnLoaded();
         // The consumer started here runs queued tasks one at a time, in arrival order;
         // CompleteAdding in OnUnloaded lets its loop end once the queue is drained.
         taskQueue = new BlockingCollection<Task>();
         Task.Run(() => ProcessTaskQueue());
      }

      public override void OnUnloaded()
      {
         taskQueue.CompleteAdding();
         ProViewerSpecialization.Cleanup();
         base.OnUnloaded();
      }
      
      #region Workspace persistence

      public override void LoadWorkspace(bool loadingProject)
      {
      }

      public override void UnloadWorkspace(bool unloadingProject)
      {
      }

      #endregion
   }
}
