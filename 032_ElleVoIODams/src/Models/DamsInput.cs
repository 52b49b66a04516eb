/*
 * Turns one line into a DamsInputDataSentence and publishes its fields as observations in a data
 * source tree. DamsInputVersion1DecodeStrategy splits the line on ',' and '*', stamps the
 * configured latency on the sentence, and routes it by its Cable field to the "Cable A" or "Cable
 * B" DamsCableDataSource. Any other cable value publishes nothing, but the new-sentence
 * notification is still raised. Each cable publishes quality, three DamsPointDataSource children,
 * filtered and raw angles, environment readings, a counter and a calibration flag. Numeric fields
 * that are invalid or NaN are skipped, while the boolean fields and the counter are published for
 * every sentence.
 */
using System;
using System.IO;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Dams.DataSentences;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Dams.Models
{
	/// <summary>
	/// Holds one measurement point: its active flag, pollution value, validity flag, and its lever
	/// arm in two axis conventions.
	/// </summary>
	internal class DamsPointDataSource : DataSource
	{
		public DamsPointDataSource(IUniqueName source)
			: base( source )
		{
			Active = AddChild<BooleanObservation>( "Active" );
			Pollution = AddChild<DoubleObservation>( "Pollution" );
			Validity = AddChild<BooleanObservation>( "Validity" );
			DamsLeverArm = AddChild<LeverArmObservation>( "Lever-Arm-DAMS-Convention" );
			NavViewLeverArm = AddChild<LeverArmObservation>( "Lever-Arm-NavView-Convention" );
		}

		public DataSource<BooleanObservation> Active { get; set; }
		public DataSource<DoubleObservation> Pollution { get; set; }
		public DataSource<BooleanObservation> Validity { get; set; }
		public DataSource<LeverArmObservation> DamsLeverArm { get; set; }
		public DataSource<LeverArmObservation> NavViewLeverArm { get; set; }

		/// <summary>
		/// Each argument that is null is skipped, so that child gets no new value from this
		/// sentence.
		/// </summary>
		protected void PublishObs( BooleanObservation active, DoubleObservation pollutionObs, BooleanObservation validity,
			LeverArmObservation damsConventionLeverArm, LeverArmObservation navViewConventionLeverArm)
		{
			if ( active != null )
			{
				Active.Publish( active );
			}
			if ( pollutionObs != null )
			{
				Pollution.Publish( pollutionObs );
			}
			if ( validity != null )
			{
				Validity.Publish( validity );
			}
			if ( damsConventionLeverArm != null )
			{
				DamsLeverArm.Publish( damsConventionLeverArm );
			}
			if ( navViewConventionLeverArm != null )
			{
				NavViewLeverArm.Publish( navViewConventionLeverArm );
			}
		}

		/// <summary>
		/// The active and validity flags are always published. Pollution is published only when it
		/// is not NaN.
		/// </summary>
		public void Publish( TimeSpan systemTime, bool active, double pollution, bool valid, Length x, Length y, Length z )
		{
			var activeObs = new BooleanObservation( systemTime, active );
			DoubleObservation pollutionObs = null;
			if ( !double.IsNaN( pollution ) )
			{
				pollutionObs = new DoubleObservation( systemTime, pollution );
			}
			var validityObs = new BooleanObservation( systemTime, valid );
			LeverArmObservation damsConventionLeverArm = null;
			LeverArmObservation navViewConventionLeverArm = null;
			// If any one of the three components is invalid, neither lever arm is published.
			if ( x.IsValid && y.IsValid && z.IsValid )
			{
				damsConventionLeverArm = new LeverArmObservation( systemTime, x, y, z );
				// The NavView convention takes y.Inverse() as its first component, x as its second
				// and z unchanged. For example, DAMS (x=1 m, y=2 m, z=3 m) gives (Inverse of 2 m,
				// 1 m, 3 m).
				navViewConventionLeverArm = new LeverArmObservation( systemTime, y.Inverse(), x, z );
			}

			PublishObs( activeObs, pollutionObs, validityObs, damsConventionLeverArm, navViewConventionLeverArm );
		}
	}

	/// <summary>
	/// Holds one cable's tree: a quality value, Point-1 to Point-3, horizontal and vertical angle
	/// groups, an environment group, a counter and a calibration flag.
	/// </summary>
	internal class DamsCableDataSource : DataSource
	{
		private readonly DamsPointDataSource p1DataSource;
		private readonly DamsPointDataSource p2DataSource;
		private readonly DamsPointDataSource p3DataSource;
		private readonly DataSource<AngleObservation> hzFiltDataSource;
		private readonly DataSource<AngleObservation> hzRawDataSource;
		private readonly DataSource<AngleObservation> vertFiltDataSource;
		private readonly DataSource<AngleObservation> vertRawDataSource;
		private readonly DataSource<TemperatureObservation> tempDs;
		private readonly DataSource<DoubleObservation> humidityDs;
		private readonly DataSource<BooleanObservation> waterDs;
		private readonly DataSource<BooleanObservation> waterFullDs;
		private readonly DataSource<DoubleObservation> qualityDs;
		private readonly DataSource<IntegerObservation> countDs;
		private readonly DataSource<BooleanObservation> calibrationOkDs;

		public DamsCableDataSource(IUniqueName source)
			: base( source )
		{
			// Every child name is namespaced on this cable's id, so Point-1 under Cable A and
			// Point-1 under Cable B get separate ids.
			var id = source.Id;
			qualityDs = AddChild<DoubleObservation>( "Quality" );

			p1DataSource = new DamsPointDataSource(
				UniqueName.CreateForNamespace( id, "Point-1" ) );
			AddChild( p1DataSource );

			p2DataSource = new DamsPointDataSource(
				UniqueName.CreateForNamespace( id, "Point-2" ) );
			AddChild( p2DataSource );

			p3DataSource = new DamsPointDataSource(
				UniqueName.CreateForNamespace( id, "Point-3" ) );
			AddChild( p3DataSource );

			// The angle groups and the environment group are plain grouping nodes; only their leaf
			// data sources are kept in fields for publishing.
			var horzAngleDataSource = new DataSource(
				UniqueName.CreateForNamespace( id, "Horizontal-Angle-Positive-Port" ) );
			hzFiltDataSource = horzAngleDataSource.AddChild<AngleObservation>( "Filtered" );
			hzRawDataSource = horzAngleDataSource.AddChild<AngleObservation>( "Raw" );
			AddChild( horzAngleDataSource );

			var vertAngleDataSource = new DataSource(
				UniqueName.CreateForNamespace( id, "Vertical-Angle-UpFromNadir" ) );
			vertFiltDataSource = vertAngleDataSource.AddChild<AngleObservation>( "Filtered" );
			vertRawDataSource = vertAngleDataSource.AddChild<AngleObservation>( "Raw" );
			AddChild( vertAngleDataSource );

			var environDataSource = new DataSource(
				UniqueName.CreateForNamespace( id, "Environment" ) );
			tempDs = environDataSource.AddChild<TemperatureObservation>( "Temperature" );
			humidityDs = environDataSource.AddChild<DoubleObservation>( "Humidity" );
			waterDs = environDataSource.AddChild<BooleanObservation>( "Water-Detected" );
			waterFullDs = environDataSource.AddChild<BooleanObservation>( "Water-Full" );
			AddChild( environDataSource );
			countDs = AddChild<IntegerObservation>( "Count" );
			calibrationOkDs = AddChild<BooleanObservation>( "CalibrationOk" );
		}

		public void Publish( DamsInputDataSentence sentence )
		{
			// Quality is published only when valid. The three points are then published with the
			// sentence's ActualSystemTime, and each point does its own filtering.
			if ( sentence.Quality.IsValid() )
			{
				qualityDs.Publish( new DoubleObservation( sentence.ActualSystemTime, sentence.Quality ) );
			}

			p1DataSource.Publish( sentence.ActualSystemTime, sentence.LmsActive1, sentence.Pollution1, sentence.Point1Valid, sentence.X1, sentence.Y1, sentence.Z1 );
			p2DataSource.Publish( sentence.ActualSystemTime, sentence.LmsActive2, sentence.Pollution2, sentence.Point2Valid, sentence.X2, sentence.Y2, sentence.Z2 );
			p3DataSource.Publish( sentence.ActualSystemTime, sentence.LmsActive3, sentence.Pollution3, sentence.Point3Valid, sentence.X3, sentence.Y3, sentence.Z3 );

			// Each of the four angles is checked on its own, so a valid raw angle is still
			// published when the filtered angle is invalid.
			if ( sentence.Hfilt.IsValid )
			{
				hzFiltDataSource.Publish( new AngleObservation( sentence.ActualSystemTime, sentence.Hfilt ) );
			}
			if ( sentence.Hraw.IsValid )
			{
				hzRawDataSource.Publish( new AngleObservation( sentence.ActualSystemTime, sentence.Hraw ) );
			}
			if ( sentence.Vfilt.IsValid )
			{
				vertFiltDataSource.Publish( new AngleObservation( sentence.ActualSystemTime, sentence.Vfilt ) );
			}
			if ( sentence.Vraw.IsValid )
			{
				vertRawDataSource.Publish( new AngleObservation( sentence.ActualSystemTime, sentence.Vraw ) );
			}

			if ( sentence.TemperatureDeg.IsValid )
			{
				tempDs.Publish( new TemperatureObservation( sentence.ActualSystemTime, sentence.TemperatureDeg ) );
			}

			// Humidity is a float, and NaN marks it as absent.
			if ( !float.IsNaN( sentence.Humidity ) )
			{
				humidityDs.Publish( new DoubleObservation( sentence.ActualSystemTime, sentence.Humidity ) );
			}

			// These four values carry no validity check and are published with every sentence.
			waterDs.Publish( new BooleanObservation( sentence.ActualSystemTime, sentence.WaterDetected ) );
			waterFullDs.Publish( new BooleanObservation( sentence.ActualSystemTime, sentence.WaterTankFull ) );
			countDs.Publish( new IntegerObservation( sentence.ActualSystemTime, sentence.Counter ) );
			calibrationOkDs.Publish( new BooleanObservation( sentence.ActualSystemTime, sentence.CalibrationOk ) );
		}
	}

	/// <summary>
	/// Decodes version-1 sentences and owns the Cable A and Cable B trees beneath its DataSource.
	/// </summary>
	public class DamsInputVersion1DecodeStrategy : DataSentenceStrategy
	{
		private readonly DamsCableDataSource cableADataSource;
		private readonly DamsCableDataSource cableBDataSource;
		private DamsInputDataSentence lastSentenceV11;

		public event EventHandler<EventArgs> ConfigChanged;

		public DamsInputVersion1DecodeStrategy( IUniqueName parent, string category )
			: base( parent, category, typeof( DamsInputDataSentence ) )
		{
			// Both cables are namespaced under an id derived from the parent id and the category,
			// so the ids are stable for the same device id.
			var childId = GuidUtility.Create( parent.Id, category );

			cableADataSource = new DamsCableDataSource(
				UniqueName.CreateForNamespace( childId, "Cable A" ) );
			DataSource.AddChild( cableADataSource );

			cableBDataSource = new DamsCableDataSource(
				UniqueName.CreateForNamespace( childId, "Cable B" ) );
			DataSource.AddChild( cableBDataSource );

			// A default config gives Decode a Latency to use before the owning device calls
			// UpdateConfig.
			UpdateConfig( new DamsInputConfig() );
		}

		public override XElement ToXElement( XName name )
		{
			// Serialization holds no state: ToXElement writes only an empty element with the given
			// name.
			return new XElement( name );
		}

		public override void FromXElement( XElement xElement )
		{
		}

		public DamsInputConfig Config { get; private set; }

		public void UpdateConfig( DamsInputConfig config )
		{
			Config = config;
		}

		public bool Decode( TimeSpan systemTime, byte[] data, string message )
		{
			// Including '*' splits a trailing checksum into its own final token, so it stays out
			// of the last data field.
			var tokenSeparator = new[] { ',', '*' };
			var tokens = message.Split( tokenSeparator );
			// The latency comes from whatever Config is current when this line is decoded.
			var sentence = new DamsInputDataSentence( systemTime, tokens, data )
			{
				Latency = Config.Latency,
				Data = data,
			};
			lastSentenceV11 = sentence;

			PublishData( sentence );
			NotifyNewDataSentence( sentence );
			// The method returns true whenever construction and publishing do not throw; the
			// sentence is not checked for well-formedness.
			return true;
		}

		private void PublishData( DamsInputDataSentence sentence )
		{
			// The comparison is case-sensitive and ordinal, so "a" or any other value publishes to
			// neither cable.
			if ( sentence.Cable == "A" )
			{
				cableADataSource.Publish( sentence );
			}
			else if ( sentence.Cable == "B" )
			{
				cableBDataSource.Publish( sentence );
			}
		}

		public void NotifyConfigChanged()
		{
			// The handler is copied to a local before the null check, and any exception a
			// subscriber throws is swallowed.
			var handler = ConfigChanged;
			if ( handler != null )
			{
				try
				{
					handler( this, EventArgs.Empty );
				}
				catch
				{
				}
			}
		}
	}
}
