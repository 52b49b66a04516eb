using System;
using System.Diagnostics;
using System.Threading;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Interfaces;
using ElleVo.IO.IxBlueIns.DataSentences;

namespace ElleVo.IO.IxBlueIns.Models {
	public class IxBlueInsDecodeStrategy {
		private readonly IxBlueIns insDevice;
		private Timer timer;
		private int querys;

		/// <summary>
		/// Any IUniqueName is accepted, but the state factory and the config lookup below
		/// dereference the result of the cast, so only an IxBlueIns parent works.
		/// </summary>
		public IxBlueInsDecodeStrategy( IUniqueName parent ) {
			if( parent == null ) {
				throw new ArgumentNullException( "IxBlue device null" );
			}

			insDevice = parent as IxBlueIns;
			InsState = InsStateFactory.CreateState( insDevice );

			SyncToUtcTime = false;

			RealTimeData = new RealTimeData( parent.Id, insDevice.Config );
		}

		public XElement ToXElement( XName name ) {
			var element = new XElement( name,
				new XAttribute( "Type", GetType().Name ),
				new XAttribute( "Version", "1.0" ) );

			element.Add( new XElement( "SyncToUtcTime", SyncToUtcTime ) );

			return element;
		}

		public void FromXElement( XElement element ) {
			if( element == null ) {
				return;
			}

			// The explicit bool? cast yields null when the element is absent, so the current value
			// stays in place.
			var syncToUtcTime = (bool?) element.Element( "SyncToUtcTime" );
			SyncToUtcTime = syncToUtcTime ?? SyncToUtcTime;
		}

		/// <summary>
		/// Stores and handles GPS-derived data retrieved from INS
		/// </summary>
		public RealTimeData RealTimeData { get; }

		public InsState InsState { get; set; }

		/// <summary>
		/// Enable synchronization of Rinssetup Command "Adjust by -1PPS"
		/// </summary>
		/// <remarks>
		/// Not implemented due to unreliable report of the sync-state
		/// </remarks>
		public bool SyncToUtcTime { get; internal set; }

		#region Device connection setup

		/// <summary>
		///  Called when the parent INS is loaded by the navigation harness
		/// </summary>
		public void Load() {
		}

		public void OnLoaded() {
			// The callback starts an async void query without awaiting it, so a slow query can
			// overlap the next tick.
			timer = new Timer( ( s ) => {
				QueryConfigurationAsync();
			} );

			// The first query runs 4 seconds after loading, then every 500 seconds (about 8.3
			// minutes).
			timer.Change( TimeSpan.FromSeconds( 4 ), TimeSpan.FromSeconds( 500 ) );
		}

		/// <summary>
		///  Called when the parent INS is unloaded by the navigation harness
		/// </summary>
		public void Unload() {
			// Stopping the timer before disposing keeps a pending tick from firing, and nulling it
			// lets Unload run twice without harm.
			if( timer != null ) {
				timer.Change( Common.Time.Constants.Never, Common.Time.Constants.Never );
				timer.Dispose();
				timer = null;
			}
		}

		public void OnUnloaded() {
		}

		#endregion Device connection setup

		#region Realtime state queries

		/// <summary>
		/// Exceptions are caught here because an async void method has no caller to receive them.
		/// </summary>
		private async void QueryConfigurationAsync() {
			try {
				// Check device here - to prevent multiple triggers
				if( insDevice.IsControlPortOpen() ) {
					await InsState.QueryAllStateAsync( 1000, false );
				} else {
					Trace.WriteLine( $"Aborted query of {insDevice.Name} states - control port not open" );
				}
			} catch( Exception ex ) {
				Trace.WriteLine( ex.Message );
			}
		}

		#endregion Realtime state queries

		/// <summary>
		/// Config sentences are checked before port config sentences, and anything else that is not
		/// empty goes to the real-time decoder. Only config results are returned, otherwise null.
		/// </summary>
		public ConfigSentence Decode( TimeSpan systemTime, string[] split, byte[] data ) {
			if( ConfigSentence.IsConfig( split ) ) {
				return InsState.ConfigSentenceFactory( systemTime, split, data, insDevice.Config );
			}
			if( ConfigSentence.IsPortConfig( split ) ) {
				return InsState.PortConfigSentenceFactory( systemTime, split, data );
			}
			if( split.Length > 0 ) {
				RealTimeData.Decode( systemTime, split, data );
			}
			return null;
		}

		public void UpdateReprojector( IxBlueInsConfig config ) {
			RealTimeData.UpdateReprojector( config );
		}
	}
}
