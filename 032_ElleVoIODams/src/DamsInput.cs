/*
 * Reads newline-terminated ASCII lines from a serial channel, screens them, and passes the
 * accepted lines to a version-1 decode strategy that publishes observations under this device's
 * data source tree. HandleReceivedDeviceData records a decode error and drops the line if it has
 * invalid bytes, is not recognised as a DAMS sentence, or carries a checksum that fails. Decode
 * then counts successes and records exceptions. UpdateConfig replaces Config and pushes it into
 * the strategy through ApplyConfig. Load attaches the strategy's data source and subscribes to its
 * ConfigChanged event, and OnUnloaded detaches the data source and disposes the strategy.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Dams.DataSentences;
using ElleVo.IO.Dams.Models;
using ElleVo.IO.Dams.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Dams
{
	public class DamsInput : Device
	{
		private static ResourceDictionary resources;
		public DamsInput( Guid id )
			: base( id )
		{
			Name = "DAMS";

			// The transport splits the serial stream on '\n', so each received packet is one line.
			// The channel name is read through a lambda, so it returns whatever Name holds when
			// the lambda is called.
			IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"),
				() => Name,
				() => new SerialIOChannel(),
				(io) => new AsciiDataTransport(io.StreamResource, '\n'),
				RawFileFormat.SerialBin );
			Config = new DamsInputConfig();
			// The strategy takes this device as parent and Name as category, and derives its child
			// ids from both.
			DamsInputVersion1DecodeStrategy = new DamsInputVersion1DecodeStrategy(this, Name);
		}

		public DamsInputConfig Config { get; private set; }

		private DamsInputVersion1DecodeStrategy DamsInputVersion1DecodeStrategy { get; }

		public override XElement ConfigToXElement( XElement config )
		{
			// The incoming element is not used; a new element named "Config" is built from the
			// current Config.
			return Config.ToXElement( "Config" );
		}

		public override void ConfigFromXElement( XElement config )
		{
			// A null element leaves the current settings unchanged.
			if ( config == null )
			{
				return;
			}
			// This loads values into the existing Config instance in place. After ApplyConfig has
			// run, that same instance is also held by the strategy, so the strategy sees the new
			// values.
			Config.FromXElement( config );
		}

		public void UpdateConfig( DamsInputConfig config )
		{
			// The object is stored by reference and not copied, then shared with the strategy and
			// announced as a configuration change.
			Config = config;
			ApplyConfig();
			NotifyConfigurationChanged();
		}

		private void ApplyConfig()
		{
			DamsInputVersion1DecodeStrategy.UpdateConfig( Config );
		}

		public override void Load()
		{
			base.Load();
			// The strategy's cable trees become children of this device's data source, which makes
			// them visible to DataSourceViewModel.
			DataSource.AddChild(DamsInputVersion1DecodeStrategy.DataSource);
			// Configuration changes raised by the strategy are re-raised as this device's own
			// configuration-changed notification.
			DamsInputVersion1DecodeStrategy.ConfigChanged += ( o, e ) => NotifyConfigurationChanged();
			ApplyConfig();
		}

		public override void OnLoaded()
		{
			// Config is re-applied before the base load logic runs, so the strategy holds the
			// current settings before any data is decoded.
			ApplyConfig();
			base.OnLoaded();
		}

		public override void OnUnloaded()
		{
			base.OnUnloaded();
			// The strategy's data source is removed from the device tree before the strategy is
			// disposed.
			DataSource.RemoveChild(DamsInputVersion1DecodeStrategy.DataSource);
			DamsInputVersion1DecodeStrategy.Dispose();
		}

		protected override void HandleReceivedDeviceData( RawDataReceivedEventArgs e )
		{
			var message = Encoding.ASCII.GetString( e.Data, 0, e.Data.Length );
			// Trailing CR and LF are stripped so they cannot end up in the last token or disturb
			// the checksum test.
			message = message.TrimEnd( '\r', '\n' );
			if ( !NmeaSentence.CheckForInvalidBytes( message ) )
			{
				DecodeStatus.UpdateErrors( e.SysTime.UtcFromSystem(), Name + " - Invalid bytes detected in message", e.ToString() );
				return;
			}
			if ( !DamsInputDataSentence.ThisIsMe( message ) )
			{
				DecodeStatus.UpdateErrors( e.SysTime.UtcFromSystem(), Name + " - Non-Dams  message detected", e.ToString() );
				return;
			}
			// The checksum is optional. A line without one passes, and only a checksum that is
			// present but wrong rejects the line.
			if ( NmeaSentence.HasChecksum( message ) )
			{
				if ( !NmeaSentence.IsChecksumValid( message ) )
				{
					DecodeStatus.UpdateErrors( e.SysTime.UtcFromSystem(), Name + " - Checksum for Dams message failed", e.ToString() );
					return;
				}
			}
			Decode( e.SysTime, e.Data, message );
		}

		private void Decode( TimeSpan systemTime, byte[] data, string message )
		{
			try
			{
				// Only a true return updates the counters. The strategy returns true whenever it
				// does not throw.
				if ( DamsInputVersion1DecodeStrategy.Decode(systemTime, data, message ) )
				{
					DecodeStatus.Sentences++;
					DecodeStatus.LastDecodeSysTime = systemTime;
					DecodeStatus.PetTheDog();
				}
			}
			catch (Exception ex )
			{
				// An exception is recorded with its message only, with no timestamp, and the line
				// is dropped.
				DecodeStatus.UpdateExceptions( Name + " - " + ex.Message );
			}
		}

		public override ResourceDictionary Resources
		{
			get
			{
				return resources;
			}
		}

		public override DeviceViewModel CreateViewModel()
		{
			return new MainViewModel( this );
		}
	}
}
