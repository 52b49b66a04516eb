/*
 * Picks the text item that displays a given DataSource. Create tests the source's runtime type
 * against a fixed sequence of checks and returns at the first match. Each match builds an
 * ObservationDataSourceText for that observation type and hands it a lambda that makes the
 * matching ObservationText once the item exists. The DataSourceText constructor calls back into
 * Create for every child, so this one method decides the item type for every node of a mirrored
 * tree.
 */
using ElleVo.BigTextView.Models;

namespace ElleVo.NavViewCore.Observations
{
	public static class DataSourceTextFactory
	{
		/// <summary>
		/// Returns a new item on every call and keeps no state. Two calls for the same source
		/// therefore yield two independent items, each with its own event subscriptions that only
		/// its own OnCleanup removes.
		/// </summary>
		public static TextItem Create(DataSource item)
		{
			// WorkingGeographic2DDataSource is tested ahead of the general
			// DataSource<Geographic2DObservation> case because it is passed where that type is
			// expected, so the next check would take it first. It is the one case whose text
			// receives the source itself as well as the owning item.
			if (item is WorkingGeographic2DDataSource geo2d) {
				return new ObservationDataSourceText<Geographic2DObservation>(geo2d,
					o => new WorkingGeographic2DObservationText(geo2d, o)
					);
			}

			// Any other Geographic2D source, and every case below, gives the text only the owning
			// item o, which the ObservationDataSourceText constructor supplies as itself.
			if (item is DataSource<Geographic2DObservation> geog2dDs) {
				return new ObservationDataSourceText<Geographic2DObservation>(geog2dDs,
					o => new Geographic2DObservationText(o));
			}

			// From here on, each branch pairs one observation type with its text class. If a
			// source could satisfy more than one test, the earliest branch wins.
			if (item is DataSource<HeadingObservation> hdgDs) {
				return new ObservationDataSourceText<HeadingObservation>(hdgDs,
					o => new HeadingObservationText(o));
			}

			if (item is DataSource<ElevationObservation> elevDs) {
				return new ObservationDataSourceText<ElevationObservation>(elevDs, o => new ElevationObservationText(o));
			}

			if (item is DataSource<PitchRollObservation> pitchRollDs) {
				return new ObservationDataSourceText<PitchRollObservation>(pitchRollDs, o => new PitchRollObservationText(o));;
			}
			if (item is DataSource<ScanDataObservation> scanDataDs) {
				return new ObservationDataSourceText<ScanDataObservation>(scanDataDs, o => new ScanDataObservationText(o));;
			}
			if (item is DataSource<RelativePositionObservation> relativePositionDs) {
				return new ObservationDataSourceText<RelativePositionObservation>(relativePositionDs,
					o => new RelativePositionObservationText(o));
			}
			if (item is DataSource<LeverArmObservation> leverArmDs) {
				return new ObservationDataSourceText<LeverArmObservation>(leverArmDs, o => new LeverArmObservationText(o));
			}
			if (item is DataSource<DistanceObservation> distanceDs) {
				return new ObservationDataSourceText<DistanceObservation>(distanceDs, o => new DistanceObservationText(o));
			}
			if (item is DataSource<ForceObservation> forceDs) {
				return new ObservationDataSourceText<ForceObservation>(forceDs, o => new ForceObservationText(o));
			}
			if (item is DataSource<DensityObservation> densityDs) {
				return new ObservationDataSourceText<DensityObservation>(densityDs, o => new DensityObservationText(o));;
			}
			if (item is DataSource<PressureObservation> pressureDs) {
				return new ObservationDataSourceText<PressureObservation>(pressureDs, o => new PressureObservationText(o));;
			}
			if (item is DataSource<AngleObservation> angleDs) {
				return new ObservationDataSourceText<AngleObservation>(angleDs, o => new AngleObservationText(o));;
			}
			if (item is DataSource<SpeedObservation> speedDs) {
				return new ObservationDataSourceText<SpeedObservation>(speedDs, o => new SpeedObservationText(o));;
			}
			if (item is DataSource<LinearVelocityObservation> linearVelocityDs) {
				return new ObservationDataSourceText<LinearVelocityObservation>(linearVelocityDs, o => new LinearVelocityObservationText(o));;
			}
			if (item is DataSource<LinearAccelerationObservation> linearAccelerationDs) {
				return new ObservationDataSourceText<LinearAccelerationObservation>(linearAccelerationDs, o => new LinearAccelerationObservationText(o));;
			}
			if (item is DataSource<AngularVelocityObservation> angVelocityDs) {
				return new ObservationDataSourceText<AngularVelocityObservation>(angVelocityDs, o => new AngularVelocityObservationText(o));;
			}
			if (item is DataSource<AngularAccelerationObservation> angAccelerationDs) {
				return new ObservationDataSourceText<AngularAccelerationObservation>(angAccelerationDs, o => new AngularAccelerationObservationText(o));;
			}
			if (item is DataSource<HeaveObservation> heaveDs) {
				return new ObservationDataSourceText<HeaveObservation>(heaveDs, o => new HeaveObservationText(o));;
			}
			// Plain value types such as double, integer, boolean and string follow. As with the
			// rest, a new observation type needs its own branch here, before the fallback, or its
			// sources appear without values.
			if (item is DataSource<DoubleObservation> doubleDs) {
				return new ObservationDataSourceText<DoubleObservation>(doubleDs, o => new DoubleObservationText(o));;
			}
			if (item is DataSource<IntegerObservation> intDs) {
				return new ObservationDataSourceText<IntegerObservation>(intDs, o => new IntegerObservationText(o));;
			}
			if (item is DataSource<BooleanObservation> booleanDs) {
				return new ObservationDataSourceText<BooleanObservation>(booleanDs, o => new BooleanObservationText(o));;
			}
			if (item is DataSource<StringObservation> stringDs) {
				return new ObservationDataSourceText<StringObservation>(stringDs, o => new StringObservationText(o));;
			}
			if (item is DataSource<TimeSpanObservation> timeSpanDs) {
				return new ObservationDataSourceText<TimeSpanObservation>(timeSpanDs, o => new TimeSpanObservationText(o));;
			}
			if (item is DataSource<DateTimeObservation> dateTimeDs) {
				return new ObservationDataSourceText<DateTimeObservation>(dateTimeDs, o => new DateTimeObservationText(o));;
			}
			if (item is DataSource<DistanceAngleObservation> distAngleDs) {
				return new ObservationDataSourceText<DistanceAngleObservation>(distAngleDs, o => new DistanceAngleObservationText(o));;
			}
			if (item is DataSource<TotalStationObservation> totalStationDs) {
				return new ObservationDataSourceText<TotalStationObservation>(totalStationDs, o => new TotalStationObservationText(o));;
			}
			if (item is DataSource<VelocityHorizontalObservation> velHorzDs) {
				return new ObservationDataSourceText<VelocityHorizontalObservation>(velHorzDs, o => new VelocityHorizontalObservationText(o));;
			}
			if (item is DataSource<VelocityVerticalObservation> velVertDs) {
				return new ObservationDataSourceText<VelocityVerticalObservation>(velVertDs, o => new VelocityVerticalObservationText(o));;
			}
			if (item is DataSource<TemperatureObservation> tempDs) {
				return new ObservationDataSourceText<TemperatureObservation>(tempDs, o => new TemperatureObservationText(o));;
			}
			if (item is DataSource<ConductivityObservation> conductivityDs) {
				return new ObservationDataSourceText<ConductivityObservation>(conductivityDs, o => new ConductivityObservationText(o));;
			}
			if (item is DataSource<VisualPositionObservation> visualDs) {
				return new ObservationDataSourceText<VisualPositionObservation>(visualDs, o => new VisionPositionObservationText(o));;
			}
			if (item is DataSource<SurgeSwayObservation> surgeDs) {
				return new ObservationDataSourceText<SurgeSwayObservation>(surgeDs, o => new SurgeSwayObservationText(o));;
			}
			if (item is DataSource<YawObservation> yawDs) {
				return new ObservationDataSourceText<YawObservation>(yawDs, o => new YawObservationText(o));;
			}
			if (item is DataSource<EventObservation> eventDs) {
				return new ObservationDataSourceText<EventObservation>(eventDs, o => new EventObservationText(o));;
			}
			if (item is DataSource<UsblObservation> usblDs) {
				return new ObservationDataSourceText<UsblObservation>(usblDs, o => new UsblObservationText(o));;
			}
			if (item is DataSource<MagneticFieldObservation> magDs) {
				return new ObservationDataSourceText<MagneticFieldObservation>(magDs, o => new MagneticFieldObservationText(o));;
			}
			// Fallback for a source of no listed type. The plain DataSourceText still mirrors
			// children but shows no observation values and subscribes to no NewObservation event.
			return new DataSourceText(item);
		}
	}
}
