/*
 * Shows license, Redis pub/sub and MongoDB status from a NetworkServiceMonitor as icon and text
 * pairs. Status events are handled by posting work to the dispatcher captured at construction,
 * where the properties are rebuilt from the monitor's current values. License status is refreshed
 * only by the Redis event, and the handlers are removed when the screen closes.
 */
using System;
using System.Text;
using System.Windows.Media;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.NetworkService.Models;

namespace ElleVo.NetworkService.ViewModels
{
	sealed class NetworkServiceMonitorViewModel : Screen
	{
		private readonly Dispatcher dispatcher;

		private ImageSource licenseImageSource;
		private string licenseStatusMessage;
		private ImageSource redisImageSource;
		private string redisStatusMessage;
		private ImageSource mongDbImageSource;
		private string mongoDbStatusMessage;

		public NetworkServiceMonitorViewModel( NetworkServiceMonitor networkServiceMonitor )
		{
			NetworkServiceMonitor = networkServiceMonitor ?? throw new ArgumentNullException( nameof( networkServiceMonitor ) );

			DisplayName = "Network Service Status";

			// Captures the constructing thread's dispatcher, so the view model must be built on
			// the UI thread for the posted updates to run there.
			dispatcher = Dispatcher.CurrentDispatcher;

			NetworkServiceMonitor.RedisConnectionStatusChanged += OnRedisConnectionStatusChanged;
			NetworkServiceMonitor.MongoDbConnectionStatusChanged += OnMongoDbConnectionStatusChanged;
		}

		public NetworkServiceMonitor NetworkServiceMonitor { get; }

		public ImageSource LicenseImageSource
		{
			get => licenseImageSource;
			set
			{
				if (licenseImageSource == value)
					return;

				licenseImageSource = value;
				NotifyOfPropertyChange( nameof( LicenseImageSource ) );
			}
		}

		public string LicenseStatusMessage
		{
			get => licenseStatusMessage;
			set
			{
				if (licenseStatusMessage == value)
					return;

				licenseStatusMessage = value;
				NotifyOfPropertyChange( nameof( LicenseStatusMessage ) );
			}
		}

		/// <summary>
		/// Unlike the text properties, this setter has no equality check, so assigning the same
		/// image still raises a change notification; MongDbImageSource behaves the same way.
		/// </summary>
		public ImageSource RedisImageSource
		{
			get => redisImageSource;
			set
			{
				redisImageSource = value;
				NotifyOfPropertyChange( nameof( RedisImageSource ) );
			}
		}

		public string RedisStatusMessage
		{
			get => redisStatusMessage;
			set
			{
				if (redisStatusMessage == value)
					return;

				redisStatusMessage = value;
				NotifyOfPropertyChange( nameof( RedisStatusMessage ) );
			}
		}

		public ImageSource MongDbImageSource
		{
			get => mongDbImageSource;
			set
			{
				mongDbImageSource = value;
				NotifyOfPropertyChange( nameof( MongDbImageSource ) );
			}
		}

		public string MongoDbStatusMessage
		{
			get => mongoDbStatusMessage;
			set
			{
				if (mongoDbStatusMessage == value)
					return;

				mongoDbStatusMessage = value;
				NotifyOfPropertyChange( nameof( MongoDbStatusMessage ) );
			}
		}

		private void OnMongoDbConnectionStatusChanged( object sender, EventArgs e )
		{
			dispatcher.InvokeWithoutBlocking( () =>
			{
				// The OK icon shows when LastError is null or empty; any text there switches to
				// the error icon.
				MongDbImageSource = String.IsNullOrEmpty( NetworkServiceMonitor.MongoDbConnectionStatus.LastError ) ? Images.OkImage : Images.ErrorImage;

				var message = new StringBuilder( "Database: " );
				message.Append( NetworkServiceMonitor.MongoDbConnectionStatus.Description );
				// F0 rounds to whole milliseconds: an average of 12.6 ms shows as "Average Round
				// Trip Time: 13 ms".
				message.Append( string.Format( ", Average Round Trip Time: {0:F0} ms", NetworkServiceMonitor.MongoDbConnectionStatus.AverageRoundTripTime.TotalMilliseconds ) );

				if (!String.IsNullOrEmpty( NetworkServiceMonitor.MongoDbConnectionStatus.LastError ))
				{
					message.Append( " Last error: " + NetworkServiceMonitor.MongoDbConnectionStatus.LastError );
				}

				MongoDbStatusMessage = message.ToString();
			} );
		}

		private void OnRedisConnectionStatusChanged( object sender, EventArgs e )
		{
			dispatcher.InvokeWithoutBlocking( () =>
			{
				// License fields are set only here, so they change only when the Redis status
				// event fires.
				LicenseImageSource = NetworkServiceMonitor.IsLicenseValid ? Images.OkImage : Images.ErrorImage;
				LicenseStatusMessage = NetworkServiceMonitor.LicenseStatus;
				RedisImageSource = String.IsNullOrEmpty( NetworkServiceMonitor.RedisConnectionStatus.LastError ) ? Images.OkImage : Images.ErrorImage;

				var message = new StringBuilder( "Pub/Sub:" );
				// Example: current 4.4 ms and median 7.6 ms give "Pub/Sub: Current latency: 4 ms
				// Median latency: 8 ms".
				message.Append( string.Format( " Current latency: {0:F0} ms", NetworkServiceMonitor.RedisConnectionStatus.CurrentLatency.TotalMilliseconds ) );
				message.Append( string.Format( " Median latency: {0:F0} ms", NetworkServiceMonitor.RedisConnectionStatus.MedianLatency.TotalMilliseconds ) );

				if (!String.IsNullOrEmpty( NetworkServiceMonitor.RedisConnectionStatus.LastError ))
				{
					message.Append( " Last error: " + NetworkServiceMonitor.RedisConnectionStatus.LastError );
				}

				RedisStatusMessage = message.ToString();
			} );
		}

		protected override void OnDeactivate( bool close )
		{
			if (close)
			{
				// Unhooked only on close, so a merely deactivated screen still updates.
				NetworkServiceMonitor.RedisConnectionStatusChanged -= OnRedisConnectionStatusChanged;
				NetworkServiceMonitor.MongoDbConnectionStatusChanged -= OnMongoDbConnectionStatusChanged;
			}

			base.OnDeactivate( close );
		}
	}
}
