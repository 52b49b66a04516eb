using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.IO.IxBlueIns.Models
{
	/// <summary>
	/// Class implementing an elevation data provider, the invoked to receive an observation
	/// from a configured observation source 
	/// </summary>
	public class ElevationDataProvider : OutputDataProvider
	{
		/// <summary>
		/// Null when no source is configured. ToXElement then writes no ElevationDataSource, and
		/// OnLoaded and Unload do nothing.
		/// </summary>
		ObservationObserver<ElevationObservation> elevationObserver;

		/// <summary>
		/// Constructor
		/// </summary>
		public ElevationDataProvider()
		{
			// Latency defaults to zero:
			Latency = TimeSpan.FromSeconds( 0 );

			// Init Std Dev:
			ElevationStdDev = Length.FromMetres( 10 );
		}

		/// <summary>
		/// The empty delegate lets OnElevationObservation raise Updated without a null check, even
		/// when nothing has subscribed.
		/// </summary>
		public event EventHandler<EventArgs> Updated = delegate { };

		/// <summary>
		/// Method to translate this instance is XML data
		/// </summary>
		/// <param name="name">The name of the provider</param>
		/// <returns>An Element containing the serialized provider</returns>
		public override XElement ToXElement( XName name )
		{
			// These element names must match the ones FromXElement reads. An element that is
			// missing there leaves the current value in place.
			var e = new XElement( name, new XAttribute( "Version", "1.0" ) );

			// If we have a data source, serialize it:
			if ( elevationObserver != null )
				e.Add( elevationObserver.ToXElement( "ElevationDataSource" ) );

			// Add the latency:
			e.Add( new XElement( "Latency", Latency ) );

			// Add our override:
			e.Add( new XElement( "OverrideAccuracy", OverrideAccuracy ) );

			// Add our Std Dev:
			e.Add( ElevationStdDev.ToXElement( "ElevationStdDev" ) );

			// Return the element:
			return e;
		}

		/// <summary>
		/// Method to build an instance from XML data
		/// </summary>
		/// <param name="element">The Element containing the serialized version</param>
		public override void FromXElement( XElement element )
		{
			// Do nothing if it is null:
			if ( element == null )
				return;

			// Recreate the elevation source:
			elevationObserver = ObservationObserver<ElevationObservation>.Create( element.Element( "ElevationDataSource" ), OnElevationObservation );

			// Load the latency:
			Latency = (TimeSpan?)element.Element( "Latency" ) ?? Latency;

			// Load the accuracy override:
			OverrideAccuracy = (bool?)element.Element( "OverrideAccuracy" ) ?? OverrideAccuracy;

			// Load the Std Dev:
			ElevationStdDev = (Length?)element.Element( "ElevationStdDev" ) ?? ElevationStdDev;
		}

		/// <summary>
		/// Get the observation source
		/// </summary>
		public DataSource<ElevationObservation> ElevationDataSource
		{
			get => elevationObserver?.DataSource;
			// Uses the same callback as FromXElement, so observations from a newly chosen source
			// also reach OnElevationObservation.
			set => ObservationObserver.Update( ref elevationObserver, value, OnElevationObservation );
		}
		/// <summary>
		/// Get the latest elevation observation
		/// </summary>
		public ElevationObservation ElevationObservation
		{
			get;
			// Only OnElevationObservation assigns this. It keeps its default until the first
			// observation arrives.
			private set;
		}
		/// <summary>
		/// Min latency values
		/// </summary>
		public static TimeSpan MinLatancy = TimeSpan.Zero;
		/// <summary>
		/// Max latency values
		/// </summary>
		public static TimeSpan MaxLatency = TimeSpan.FromSeconds( 2 );
		/// <summary>
		/// Latency
		/// </summary>
		public TimeSpan Latency
		{
			// MinLatancy and MaxLatency give a 0 to 2 s range. Neither this setter nor
			// FromXElement applies it.
			get;
			set;
		}
		/// <summary>
		/// Should I use the override accuracy value?
		/// </summary>
		public bool OverrideAccuracy
		{
			get;
			set;
		}
		/// <summary>
		/// Min Std Dev
		/// </summary>
		public static Length MinStdDev = Length.Empty;
		/// <summary>
		/// Max Std Dev
		/// </summary>
		public static Length MaxStdDev = Length.FromMetres( 100 );
		/// <summary>
		/// The elevation standard deviation
		/// </summary>
		public Length ElevationStdDev
		{
			// MinStdDev and MaxStdDev bound this up to 100 m, and the default is 10 m. Neither
			// this setter nor FromXElement applies the bounds.
			get;
			set;
		}

		/// <summary>
		/// Event to handle a new elevation observation
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="observation">The new elevation observation</param>
		void OnElevationObservation( object sender, ElevationObservation observation )
		{
			// Save it:
			ElevationObservation = observation;

			// Fire the updated event:
			Updated( this, EventArgs.Empty );
		}

		/// <summary>
		/// Callback when this set is loaded for use
		/// </summary>
		public override void OnLoaded()
		{
			// Connect:
			elevationObserver?.Load();
		}

		/// <summary>
		/// Callback when this set is unloaded
		/// </summary>
		public override void Unload()
		{
			// Disconnect:
			elevationObserver?.Unload();
		}
	}
}
