/*
 * A MEF-exported module that puts video channels into the ribbon and the explorer. Load restores
 * hyperbox settings, initialises MFormats licensing (a COM failure is only logged), creates the
 * cancellation source whose token goes to every VideoViewModel made here, and loads the channel
 * service. OnLoaded subscribes to the service's add, change and remove events, which keep the
 * ribbon gallery in step with the channels. Initialize builds the gallery and the setup buttons,
 * and LoadWorkspace fills the gallery with the existing channels. A gallery item opens a video
 * tool through ShowVideoViewAsync, and CreateLayoutItem builds the same tool type when a layout is
 * restored.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Commands;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Framework.LocalizedResources;
using ElleVo.Framework.Results;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.ResourceLibrary.fa;
using ElleVo.Video.Models;
using ElleVo.Video.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElleVo.Video
{
    [Export(typeof(IModule))]
    [ModuleMetadata(250)]
    class VideoModule : ModuleBase, ILayoutItemFactory
    {
        /// <summary>
        /// This one channel service is shared by the setup dialogs, the mask dialog and every video
        /// view model the module creates.
        /// </summary>
        private readonly IVideoChannelService service;
        private HyperboxManager hyperboxManager;
        private ConfigXmlSerializer hyperSettingsserializer;
        /// <summary>
        /// Created in Load and cancelled in Unload. ShowVideoViewAsync and CreateLayoutItem read
        /// its Token, so both require Load to have run first.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Stays null until Initialize runs with a ribbon present. AddVideoToRibbon and
        /// RemoveChannelFromRibbon check for null and do nothing until then.
        /// </summary>
        private GalleryDataIg channelGalleryData;

        public static bool ShowVideoControls { get; set; } = true;
        public static bool ShowQrOption { get; set; } = true;

        [ImportingConstructor]
        public VideoModule(IVideoChannelService service)
        {
            this.service = service;
            // The manager is created here so that it already exists when Load hands it to the
            // settings serializer.
            hyperboxManager = new HyperboxManager();
        }

        public override void Load()
        {
            base.Load();
            // The serializer is tied to HyperboxManagement.xml for the manager. LoadConfig runs
            // immediately, and Unload disposes the serializer.
            hyperSettingsserializer = new ConfigXmlSerializer(hyperboxManager, hyperboxManager, "HyperboxManagement.xml", "HyperboxManagement");
            hyperSettingsserializer.LoadConfig();

            try
            {
                // A COMException here is only traced, so the service still loads without the SDK.
                // Later COM failures surface as the message box in ShowVideoViewAsync.
                MFormatsSDKLic.IntializeProtection();
            }
            catch (COMException e)
            {
                Trace.WriteLine("Failed to load video module. Please check mformat sdk is installed. " + e.Message);
            }

            cancellationTokenSource = new CancellationTokenSource();

            service.Load();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            service.OnLoaded();

            // Handlers are attached after service.OnLoaded, and Unload detaches the same three.
            service.VideoChannelAdded += OnChannelAdded;
            service.VideoChannelChanged += OnVideoChanged;
            service.VideoChannelRemoved += OnChannelRemoved;
        }

        public override void Unload()
        {
            base.Unload();
            hyperSettingsserializer.Dispose();
            service.Unload();

            service.VideoChannelAdded -= OnChannelAdded;
            service.VideoChannelChanged -= OnVideoChanged;
            service.VideoChannelRemoved -= OnChannelRemoved;

            // Cancelling after unsubscribing signals every VideoViewModel that holds this token.
            cancellationTokenSource.Cancel();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            service.OnUnloaded();
        }

        public override void Initialize()
        {
            // Without a ribbon nothing is built, and channelGalleryData stays null.
            if (Ribbon == null) { return; }

            GroupData viewGroupData = Ribbon.FindOrCreateGroup(Strings.View, "Video");
            ImageSource smallImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/computer.png"));

            // The gallery starts empty. LoadWorkspace and OnChannelAdded add one item per channel.
            channelGalleryData = new GalleryDataIg() { Label = "Video Window", ToolTipTitle = "Video Window" };
            viewGroupData.ControlDataCollection.Add(channelGalleryData);

            GroupData setupGroupData = Ribbon.FindOrCreateGroup(Strings.Setup, "Video");

            // Add A new setup button to manage video channels
            setupGroupData.ControlDataCollection.Add(new ButtonData
            {
                Label = "Setup",
                Command = new DelegateResultCommand(ShowSetupView, CanShowSetupView),
                SmallImageSource = smallImageSource,
                LargeImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/computer.png")),
                ToolTipTitle = "Setup video channels",
                ToolTipDescription = "Setup video channels.",
                ToolTipImageSource = smallImageSource,
                KeyTip = "S"
            });
            // Add button for  configured mask
            setupGroupData.ControlDataCollection.Add(new ButtonData
            {
                Label = "Mask",
                Command = new DelegateResultCommand(ConfigureMask),
                SmallImageSource = smallImageSource,
            });

            // Add a new setup view to manage video channels
            if (Explorer != null)
            {
                // First throws if no explorer entry's DisplayName equals Strings.Setup. The
                // factory lambda creates a new list view model each time it is invoked.
                Explorer.First(x => x.DisplayName == Strings.Setup).Add(new ExplorerItem("Video", () =>
                {
                    return new VideoChannelListViewModel(service, DialogButtons.OKCancel);


                }));
            }
        }

        public override void LoadWorkspace()
        {
            // Each channel the service currently holds gets one gallery item. UnloadWorkspace
            // removes them again by the same instances.
            foreach (var item in service.VideoChannels)
            {
                AddVideoToRibbon(item);
            }
        }

        public override void UnloadWorkspace()
        {
            foreach (var item in service.VideoChannels)
            {
                RemoveChannelFromRibbon(item);
            }
        }

        /// <summary>
        /// This is a Caliburn IResult iterator, so the dialog opens only when the command
        /// enumerates it. CanShowSetupView controls whether the command can execute.
        /// </summary>
        private IEnumerable<IResult> ShowSetupView()
        {
            yield return Show.Dialog(new VideoChannelListViewModel(service, DialogButtons.OK | DialogButtons.Cancel));
        }

        private IEnumerable<IResult> ManageHyperboxes()
        {
            yield return Show.Dialog(new ManageHyperboxesViewModel(hyperboxManager, DialogButtons.OK | DialogButtons.Cancel));
        }

        private IEnumerable<IResult> ShowHyperboxView()
        {
            yield return Show.Dialog(new MultiHyperboxControlViewModel(hyperboxManager, DialogButtons.OK | DialogButtons.Cancel));
        }
        /// <summary>
        /// The mask dialog is sized at 70% of the main window; for example, a 1000x800 window gives
        /// a 700x560 dialog. It is owned by the main window and hidden from the taskbar.
        /// </summary>
        private IEnumerable<IResult> ConfigureMask()
        {
            var vm = new SetMaskViewModel(service);
            var win = Application.Current.MainWindow;
            yield return Show.ScreenDialog(vm, null, new Dictionary<string, object>
            {
                {"ShowInTaskbar", false},
                {"ResizeMode", ResizeMode.CanResize},
                {"SizeToContent", SizeToContent.Manual},
                {"Height",  win.ActualHeight * 0.7},
                {"Width" , win.ActualWidth * 0.7 },
               { "Owner",Application.Current.MainWindow}
            });
        }

        /// <summary>
        /// Only supervisors can open the setup dialog from the ribbon button.
        /// </summary>
        private static bool CanShowSetupView()
        {
            return Common.Security.IsSupervisor;
        }

        private void OnChannelRemoved(object sender, IEventArgs<VideoChannel> e)
        {
            RemoveChannelFromRibbon(e.Value);
        }

        private void OnChannelAdded(object sender, IEventArgs<VideoChannel> e)
        {
            AddVideoToRibbon(e.Value);
        }

        /// <summary>
        /// A change is handled as a remove followed by an add. The gallery entry is then rebuilt
        /// with the channel's current Id and Name.
        /// </summary>
        private void OnVideoChanged(object sender, EventArgs<VideoChannel> e)
        {
            RemoveChannelFromRibbon(e.Value);
            AddVideoToRibbon(e.Value);
        }

        private void AddVideoToRibbon(VideoChannel item)
        {
            if (channelGalleryData != null)
            {
                // Key comes from the channel Id and Tag holds the channel itself for the removal
                // lookup. CommandParameter passes the same channel to ShowVideoViewAsync when the
                // item is clicked.
                channelGalleryData.Add(new GalleryItemDataIg()
                {
                    Key = item.Id.ToString(),
                    Text = item.Name,
                    Tag = item,
                    Image = ImageAwesome.CreateImageSource(FontAwesomeIcon.VideoCamera, Brushes.Black, 32d),
                    Command = new AsyncDelegateCommand<VideoChannel>(ShowVideoViewAsync, CanAddVideoView),
                    CommandParameter = item
                });
            }
        }

        private void RemoveChannelFromRibbon(VideoChannel channel)
        {
            if (channelGalleryData == null)
                return;

            // Tag is typed as object, so == compares references. An entry is found only when the
            // exact VideoChannel instance that was added is passed in; a different instance
            // matches nothing, and the method returns without change.
            var item = channelGalleryData.GalleryItems.FirstOrDefault(s => s.Tag == channel);

            if (item != null) { channelGalleryData.Remove(item); }
        }

        private async Task ShowVideoViewAsync(VideoChannel channel)
        {
            if (channel == null)
                return;
            try
            {
                // Each click builds a new view model that shares the module's cancellation token.
                // The channel is selected before the tool is shown, so a COMException during
                // selection shows a message and no tool opens.
                var viewModel = new VideoViewModel(service, cancellationTokenSource.Token);
                await viewModel.SelectVideoChannelAsync(channel);
                Shell.ShowTool(new VideoToolViewModel(viewModel));
            }
            catch (COMException)
            {
                Framework.MessageBox.Show("Error - please check that MFormats prerequisite is installed", "Error", ElleVo.Framework.MessageBoxButton.OK);
            }
        }

        private bool CanAddVideoView(VideoChannel channel)
        {
            return true;
        }

        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            // Any other type returns null, so the caller receives no layout item for it.
            if (type != typeof(VideoToolViewModel))
            {
                return null;
            }

            // Unlike ShowVideoViewAsync, no channel is selected on this view model here.
            return new VideoToolViewModel(new VideoViewModel(service, cancellationTokenSource.Token));
        }
    }
}
