/*
 * Plays the selected video channel into a WPF image through a D3DImage. OnNext takes frames from
 * the channel subscription, drops those that arrive faster than MaxFps and passes the rest to the
 * MFPreviewClass. OnPreviewEventSafe keeps the Direct3D surface delivered with a wpf_nextframe
 * event and marks it dirty, and OnCompositionTargetRendering presents that surface at most once
 * per render pass. Play and Stop set IsViewActive, which gates subscribing and drives the command
 * availability checks. Preview is created in OnViewLoaded and PlayAsync uses it without a null
 * check, so the view must load before play.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Time;
using ElleVo.Common.VideoCommon;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Video.Views;
using MFORMATSLib;
using Action = System.Action;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;

namespace ElleVo.Video.ViewModels
{
	using VideoView = Views.VideoView;

	internal partial class VideoViewModel : Screen, IObserver<MFFrame>, IObserver<Dictionary<string, string>>
	{
		private readonly IVideoChannelService service;
		private readonly CancellationToken cancellationToken;
		private readonly D3DImage d3DImage;
		private VideoView videoView;
		/// <summary>
		/// This is a COM pointer to the surface being shown, holding one reference that
		/// ClearSurface or the next new surface releases.
		/// </summary>
		private nint surface = IntPtr.Zero;
		/// <summary>
		/// isDirty marks a surface not yet presented; lastRender keeps the render time of the last
		/// presentation so each pass presents at most once.
		/// </summary>
		private TimeSpan lastRender;
		private bool isDirty;

		private IDisposable frameSubscription;
		private IDisposable statSubscription;
		/// <summary>
		/// Frames arriving less than 1/MaxFps seconds after the last accepted one are dropped while
		/// ThrottleFps is on; 60 gives a gap of about 16.7 ms.
		/// </summary>
		public double MaxFps { get; set; } = 60.0;
		public bool ThrottleFps { get; set; } = true;

		public VideoViewModel(IVideoChannelService service, CancellationToken cancellationToken)
		{
			DisplayName = "Video";
			statsVM = new StatsViewModel();
			this.service = service;
			this.cancellationToken = cancellationToken;

			d3DImage = new D3DImage();
			d3DImage.IsFrontBufferAvailableChanged += OnD3DImageIsFrontBufferAvailableChanged;
		}

		public event EventHandler<EventArgs> ChannelChanged;

		private bool downscale;
		public bool Downscale
		{
			get { return downscale; }
			set
			{
				if (value == downscale)
					return;

				downscale = value;
				NotifyOfPropertyChange(() => Downscale);
			}
		}

		public bool CanSwitchVideos => true;

		public string VideoChannelName => selectedVideoChannel?.Name ?? "None";

		public bool IsViewActive { get; set; }

		private double rotation;
		public double Rotation
		{
			get { return rotation; }
			set
			{
				if (rotation == value)
					return;
				rotation = value;
				NotifyOfPropertyChange(() => Rotation);
			}
		}

		/// <summary>
		/// An Id with no matching channel does nothing. The switch runs on the thread pool without
		/// being awaited, so the caller returns before it finishes. The catch here only covers the
		/// lookup, and SelectVideoChannelAsync handles its own errors.
		/// </summary>
		public void SelectVideoChannel(Guid channelId)
		{
			try
			{
				var channel = service.VideoChannels.FirstOrDefault(i => i.Id == channelId);
				if (channel == null)
					return;
				Task.Run(() => SelectVideoChannelAsync(channel));
			}
			catch
			{
				//ignore
			}
		}

		/// <summary>
		/// UnSubscribe must run before the field changes because it detaches handlers from the
		/// channel still held there. The new channel is only subscribed while the view is active;
		/// otherwise it is selected but idle. A null channel clears the selection. On failure
		/// IsViewActive goes false, making CanPlay true again, and ChannelChanged fires whether or
		/// not subscribing worked.
		/// </summary>
		public async Task SelectVideoChannelAsync(VideoChannel channel)
		{
			try
			{
				UnSubscribe();
				selectedVideoChannel = channel;

				if (selectedVideoChannel != null && IsViewActive)
				{
					Rotation = selectedVideoChannel.Rotation;
					await Subscribe();
				}

				ClearSurface();
				NotifyOfPropertyChange(() => VideoChannelName);
			}
			catch (Exception ex)
			{
				IsViewActive = false;
				Trace.WriteLine($"Error when subscribing to channel {channel?.Name} : {ex}");
			}
			ChannelChanged?.Invoke(this, EventArgs.Empty);
			NotifyOfPropertyChange(() => SelectedVideoChannel);
		}

		/// <summary>
		/// The frameSubscription check stops a second subscription on the same channel; UnSubscribe
		/// nulls it so the next channel can subscribe.
		/// </summary>
		async Task Subscribe()
		{
			if (selectedVideoChannel != null && frameSubscription == null)
			{
				selectedVideoChannel.RecordingStateChanged += OnRecordingStateChanged;
				frameSubscription = await selectedVideoChannel.SubscribeAsync(this);
				statSubscription = await selectedVideoChannel.StatSubscribeAsync(this);
				selectedVideoChannel.InUseChanged += OnInUseChanged;
			}
		}

		void UnSubscribe()
		{
			if (selectedVideoChannel != null)
			{
				frameSubscription?.Dispose();
				frameSubscription = null;
				statSubscription?.Dispose();
				statSubscription = null;
				selectedVideoChannel.RecordingStateChanged -= OnRecordingStateChanged;
				selectedVideoChannel.InUseChanged -= OnInUseChanged;
			}
		}

		/// <summary>
		/// Stops the view once the channel is neither running nor in use, but only while the view
		/// is active.
		/// </summary>
		private void OnInUseChanged(object sender, EventArgs e)
		{
			if (IsViewActive && !SelectedVideoChannel.IsRunning && !SelectedVideoChannel.IsInUse)
				Stop();
		}

		private VideoChannel selectedVideoChannel;
		public VideoChannel SelectedVideoChannel
		{
			get
			{
				return selectedVideoChannel;
			}
			// Returns before the switch completes, so the getter still shows the old channel until
			// SelectVideoChannelAsync assigns the field and raises the change.
			set
			{
				Task.Run(() => SelectVideoChannelAsync(value));
			}
		}

		public IEnumerable<Tuple<VideoChannel, string>> AvailableVideoChannels
		{
			get
			{
				// A null entry labelled "None" lets the list clear the selection.
				yield return new Tuple<VideoChannel, string>(null, "None");

				foreach (var thisChannel in service.VideoChannels)
				{
					yield return Tuple.Create(thisChannel, thisChannel.Name);
				}
			}
		}

		private MFPreviewClass Preview {get;set; }

		private void OnRecordingStateChanged(object sender, EventArgs e)
		{
			Refresh();
		}

		/// <summary>
		/// Presents at most once per distinct RenderingTime and only when a new surface is flagged.
		/// Lock, SetBackBuffer, AddDirtyRect and Unlock run in the D3DImage update order. If the
		/// surface is zero the flag stays set, and the next pass tries again.
		/// </summary>
		void OnCompositionTargetRendering(object sender, EventArgs e)
		{
			var args = (RenderingEventArgs)e;

			if (lastRender != args.RenderingTime)
			{
				if (isDirty)
				{
					if (surface != IntPtr.Zero)
					{
						d3DImage.Lock();
						d3DImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, surface, true);
						d3DImage.AddDirtyRect(new Int32Rect(0, 0, d3DImage.PixelWidth, d3DImage.PixelHeight));
						d3DImage.Unlock();
						isDirty = false;

						lastRender = args.RenderingTime;
					}
				}
			}
		}

		/// <summary>
		/// GetIUnknownForObject returns a pointer with one added reference. A new surface releases
		/// the old one and takes its own AddRef, then the reference from the lookup is released,
		/// leaving the field with exactly one reference. The local surface shadows the field, so
		/// this.surface means the stored one.
		/// </summary>
		private void OnPreviewEventSafe(string bsChannelId, string bsEventName, string bsEventParam, object pEventObject)
		{
			if (bsEventName == "wpf_nextframe")
			{
				var surface = Marshal.GetIUnknownForObject(pEventObject);

				if (surface != IntPtr.Zero)
				{
					if (surface != this.surface)
					{
						if (this.surface != IntPtr.Zero)
						{
							Marshal.Release(this.surface);
						}
						this.surface = surface;
						Marshal.AddRef(surface);
					}

					Marshal.Release(surface);
				}
				// ReleaseComObject drops the runtime wrapper for the event object; isDirty is set
				// even when no surface pointer came back.
				Marshal.ReleaseComObject(pEventObject);

				isDirty = true;
			}
		}

		protected override void OnViewLoaded(object view)
		{
			base.OnViewLoaded(view);
			videoView = (VideoView)view;

			videoView.VideoImage.Source = d3DImage;

			// Preview is created only here. Downscale takes "2" when Downscale is on and "0"
			// otherwise, and PlayAsync applies it again on each play.
			Preview = new MFPreviewClass();
			Preview.PropsSet("wpf_preview", "true");
			Preview.PropsSet("wpf_preview.update", "0");
			Preview.PropsSet("wpf_preview.downscale", this.Downscale ? "2" : "0");
			Preview.PreviewEnable("", 1, 1);

			OnD3DImageIsFrontBufferAvailableChanged(this, new DependencyPropertyChangedEventArgs());
		}

		/// <summary>
		/// Runs on the UI dispatcher because the D3DImage belongs to it, while callers such as
		/// SelectVideoChannelAsync run on the thread pool. The back buffer is detached before the
		/// surface reference is released, and with no Application.Current nothing happens.
		/// </summary>
		private void ClearSurface()
		{
			Application.Current?.Dispatcher.Invoke(() =>
			{
				if (d3DImage != null)
				{
					d3DImage.Lock();
					d3DImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero, true);
					d3DImage.Unlock();
				}

				if (surface != IntPtr.Zero)
				{
					Marshal.Release(surface);
					surface = IntPtr.Zero;
				}
			});
		}

		/// <summary>
		/// Does nothing once cancellation is requested or when no channel is selected. IsViewActive
		/// is set before subscribing so CanPlay reads false during the subscribe. A failure sets it
		/// back and shows a message. Command states are requeried on the dispatcher at the end.
		/// </summary>
		public async Task PlayAsync()
		{
			if (cancellationToken.IsCancellationRequested)
				return;

			ClearSurface();
			Preview.PropsSet("wpf_preview.downscale", this.Downscale ? "2" : "0");

			if (this.SelectedVideoChannel == null)
				return;
			
			Rotation = this.SelectedVideoChannel.Rotation;

			if (CanPlay)
			{
				try
				{
					IsViewActive = true;
					await Subscribe();
				}
				catch (Exception ex)
				{
					IsViewActive = false;
					MessageBox.Show("Unable to start video playback.", "Error", MessageBoxButton.OK);
					Trace.WriteLine("Unable to start video: " + ex.Message);
				}
			}

			Application.Current.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
		}

		/// <summary>
		/// Marks the view inactive before unsubscribing, then clears the shown surface; with no
		/// channel selected nothing changes.
		/// </summary>
		public void Stop()
		{
			try
			{
				if (this.SelectedVideoChannel == null)
					return;

				IsViewActive = false;
				UnSubscribe();
				ClearSurface();
				NotifyOfPropertyChange(() => IsRecording);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				Trace.WriteLine("Unable to stop video: " + ex.Message);
			}
		}

		private TimeSpan? lastFrameSystemTime = null;
		/// <summary>
		/// With MaxFps 60 and ThrottleFps on, a frame 10 ms after the last accepted one is dropped,
		/// since 0.010 is below 1/60, about 0.0167. The time is stored only for frames passed on,
		/// and any exception from the preview is swallowed.
		/// </summary>
		public void OnNext(MFFrame frame)
		{
			try
			{
				var nowTimeStamp = TimeController.SystemNow;
				if (this.ThrottleFps && lastFrameSystemTime.HasValue)
				{
					if ((nowTimeStamp - lastFrameSystemTime.Value).TotalSeconds < (1.0/MaxFps))
						return;
				}
				Preview?.ReceiverFramePut(frame, -1, "");
				lastFrameSystemTime = nowTimeStamp;
			}
			catch (Exception)
			{
			}
		}

	    public void OnNext(Dictionary<string, string> value)
	    {
		    try
		    {
			    statsVM.Update(value);
		    }
		    catch(Exception)
		    {
			}
	    }

		public void OnError(Exception error)
		{
		}

		public void OnCompleted()
		{
		}

		private RelayCommand takeScreengrabCommand;
		public ICommand TakeScreengrabCommand
		{
			get
			{
				if (takeScreengrabCommand == null)
					takeScreengrabCommand = new RelayCommand(param => TakeScreengrab(), param => CanTakeScreengrab());
				return takeScreengrabCommand;
			}
		}

		private void TakeScreengrab()
		{
			SelectedVideoChannel?.ScreenGrab();
		}

		public bool CanTakeScreengrab()
		{
			return SelectedVideoChannel?.IsRunning ?? false;
		}

		private AsyncDelegateCommand startRecordingCommand;
		public ICommand StartRecordingCommand =>
			startRecordingCommand ??
			(startRecordingCommand = new AsyncDelegateCommand(ToggleRecordingAsync, CanStartRecording));

		/// <summary>
		/// Starting wins when both starting and stopping are allowed; the command is enabled while
		/// either is allowed, per CanStartRecording.
		/// </summary>
		private async Task ToggleRecordingAsync()
		{
			if (SelectedVideoChannel.CanStartRecording())
				await SelectedVideoChannel.StartRecordingAsync();
			else if (SelectedVideoChannel.CanStopRecording())
				await SelectedVideoChannel.StopRecordingAsync();

			NotifyOfPropertyChange(() => IsRecording);
		}

		public bool CanStartRecording()
		{
			if (SelectedVideoChannel == null)
				return false;

			return
				SelectedVideoChannel.CanStartRecording() ||
				SelectedVideoChannel.CanStopRecording();
		}

		/// <summary>
		/// A channel that is recording but not running counts as not recording.
		/// </summary>
		public bool IsRecording
		{
			get
			{
				return SelectedVideoChannel != null &&
					   (SelectedVideoChannel.IsRunning && SelectedVideoChannel.IsRecording);
			}
		}

		public bool IsNotRecording
		{
			get { return !IsRecording; }
		}

		private RelayCommand configureCommand;
		public ICommand ConfigureCommand
		{
			get
			{
				if(configureCommand == null)
					configureCommand = new RelayCommand(param => Configure(), param=>CanConfigure());
				return configureCommand;
			}
		}

		void Configure()
		{
			var vm = new VideoChannelViewModel(SelectedVideoChannel, service, DialogButtons.SaveCancel);

			var dlgSettings = new Dictionary<string, object> { { "Owner ", Application.Current.MainWindow }, { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.CanResize }, { "SizeToContent", SizeToContent.WidthAndHeight} };
			DialogHelper.ShowDialog(vm, settings: dlgSettings);
		}

		public bool CanConfigure()
		{
			return this.CanPlay;
		}
		private RelayCommand configureViewCommand;
		public ICommand ConfigureViewCommand
		{
			get
			{
				if (configureViewCommand == null)
					configureViewCommand = new RelayCommand(param => ConfigureView(), param => CanConfigureView());
				return configureViewCommand;
			}
		}

		void ConfigureView()
		{
			var vm = new ConfigureVideoViewModel(this);

			var dlgSettings = new Dictionary<string, object> { { "Owner ", Application.Current.MainWindow }, { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.CanResize }, { "SizeToContent", SizeToContent.WidthAndHeight } };
			DialogHelper.ShowDialog(vm, settings: dlgSettings);
		}
		public bool CanConfigureView()
		{
			return this.CanPlay;
		}

		private AsyncDelegateCommand playCommand;
		public ICommand PlayCommand
		{
			get { return playCommand ?? (playCommand = new AsyncDelegateCommand(PlayAsync, () => CanPlay)); }
		}

		public bool CanPlay
		{
			get
			{
				if (SelectedVideoChannel == null)
					return false;

				if (IsViewActive)
					return false;

				return true;
			}
		}

		private RelayCommand stopCommand;
		public ICommand StopCommand
		{
			get { return stopCommand ?? (stopCommand = new RelayCommand(param => Stop(), param => CanStop)); }
		}

		/// <summary>
		/// Stop is offered only while the view is active and the channel is running or in use.
		/// </summary>
		public bool CanStop
		{
			get
			{
				if (SelectedVideoChannel != null && IsViewActive)
				{
					if (SelectedVideoChannel.IsRunning || SelectedVideoChannel.IsInUse)
						return true;
				}

				return false;
			}
		}

		private DelegateResultCommand showStatsCommand;
		private StatsViewModel statsVM;

	    public ICommand ShowStatsCommand
		{
			get
			{
				if (showStatsCommand == null)
					showStatsCommand = new DelegateResultCommand(ShowStatsWindow, CanShowStats);
				return showStatsCommand;
			}

		}

		/// <summary>
		/// The stats window height is 80% of the main window's, for example 800 for a window 1000
		/// units high.
		/// </summary>
		IEnumerable<IResult> ShowStatsWindow()
		{
			var parentHeight = Application.Current.MainWindow.ActualHeight;
			var settings = new Dictionary<string, object> { { "Height", parentHeight * 0.8 }, { "SizeToContent", SizeToContent.Width }, { "ResizeMode", ResizeMode.CanResize } };
			yield return Show.Screen(statsVM, settings: settings);
		}

		public bool CanShowStats()
		{
			return true;
		}
	}
}
