/*
 * Publishes each incoming 2D position twice, each time to its own child data source under a common
 * parent. The first copy is the position as given in the input CRS, and the second is the same
 * position converted to the working CRS. The input CRS can be replaced at any time. Its Removing
 * event is hooked so that any attempt to remove that CRS from the geodesy is cancelled while this
 * source uses it, and Dispose removes the hook. WorkingGeographic2DDataSource fills in the working
 * CRS code on observations that arrive with code 0 before it archives them.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using Area = ElleVo.Common.Units.Area;
using ElleVo.Geodetics;
using System;
using System.ComponentModel;
using System.Threading.Channels;

namespace ElleVo.NavViewCore.Observations
{
	/// <summary>
	/// By combining Geographic2DObservation and DataSource<Geographic2DObservation> there is no need for another interface.
	/// </summary>
	public class WorkingGeographic2DDataSource : ArchiveDataSource<Geographic2DObservation>
	{
		public WorkingGeographic2DDataSource(Guid namespaceId, string staticName, 
			Func<string> displayNameFunc, string description = null, int capacity = 5) 
			: base(
				  DynamicUniqueName.CreateForNamespace(namespaceId, staticName, displayNameFunc, description),
				  capacity)
		{
		}

		/// <summary>
		/// Method overridden to expand the use of an unspecified crs code to working crs
		/// </summary>
		/// <param name="observation"></param>
		public override void Publish(Geographic2DObservation observation)
		{
			// Code 0 means no CRS was given. The working code is written into the position, and
			// the observation is rebuilt with the same time, sigmas and covariance before it is
			// archived.
			if (observation.CrsCode == 0)
			{
				observation.Geographic2D.CrsCode = Geodesy.Instance.Working.Geog2DCrsCode;
				observation = new Geographic2DObservation(observation.SystemTime, observation.Geographic2D,
					observation.SigmaLatitude, observation.SigmaLongitude, observation.CovarianceLatLon);
			}
			base.Publish(observation);
		}
	}

	/// <summary>
	/// This manages publication of both input and working geographic coordinates.
	/// </summary>
	public class Geographic2DInputDataSource
	{
        private readonly DataSource<Geographic2DObservation> inputDataSource;
        private readonly WorkingGeographic2DDataSource workingDataSource;

		public Geographic2DInputDataSource(DataSource parentDataSource, IGeographic2DCrs inputGeographic2DCrs = null)
		{
			// A null argument falls back to the working CRS, so both sources then publish
			// positions in the same CRS.
			InputGeographic2DCrs = inputGeographic2DCrs ?? Geodesy.Instance.Working;

            // The display name is a lambda, so it follows later changes to InputGeographic2DCrs.
            inputDataSource = parentDataSource.AddChild<Geographic2DObservation>("InputGeographic2D", 
                () => $"Geo2D ({InputGeographic2DCrs.Geog2DCrsName}-{InputGeographic2DCrs.Geog2DCrsCode}) (Input)");

            // The working source is created directly and then added, so the child is of the
            // WorkingGeographic2DDataSource type and uses its Publish override.
            workingDataSource = new WorkingGeographic2DDataSource(parentDataSource.Id, "WorkingGeographic2D", 
                () => $"Geo2D ({Geodesy.Instance.Working.Geog2DCrsName}-{Geodesy.Instance.Working.Geog2DCrsCode}) (Working)");
			parentDataSource.AddChild(workingDataSource);
		}

		private IGeographic2DCrs inputGeographic2DCrs;
		/// <summary>
		/// May be set to Geodesy.Instance.Working.
		/// </summary>
		public IGeographic2DCrs InputGeographic2DCrs
        {
            get => inputGeographic2DCrs;
            // The Removing handler moves from the old CRS to the new one, so only the current
            // input CRS is protected. Setting the same CRS again leaves a single subscription.
            set
            {
                if (inputGeographic2DCrs != null)
				{
					inputGeographic2DCrs.Removing -= OnGeodesyRemoving;
				}
                inputGeographic2DCrs = value;
                if (inputGeographic2DCrs != null)
                {
                    inputGeographic2DCrs.Removing += OnGeodesyRemoving;
                }
            }
        }

        /// <summary>
        /// Cancels every removal of the subscribed CRS and puts into the event's trace message the
        /// name of the data source that uses it.
        /// </summary>
        private void OnGeodesyRemoving(object sender, CancelEventArgs<TraceData> e)
		{
			e.Value.Message = $"{inputGeographic2DCrs.CrsDescription} is used by {inputDataSource.FullName}.";
			e.Cancel = true;
		}

		private void EnsureValid(Geographic2D inputGeo2D)
		{
			if (InputGeographic2DCrs != null)
			{
				var inputCrsCode = InputGeographic2DCrs.CrsCode;
				var crsCode = inputGeo2D.CrsCode;
			}
        }

		public void Publish(TimeSpan systemTime, Latitude latitude, Longitude longitude,
			Length? latitudeStdDev = null, Length? longitudeStdDev = null, Area? covariance = null)
		{
			var time = systemTime;
			// The position is tagged with the input CRS code. Standard deviations and covariance
			// that are not given become Invalid, not zero.
			var geog2D = new Geographic2D(latitude, longitude, InputGeographic2DCrs.CrsCode);
			var sigmaLatitude = latitudeStdDev ?? Length.Invalid;
			var sigmaLongitude = longitudeStdDev ?? Length.Invalid;
			var sigmaCovariance = covariance ?? Area.Invalid;

			Publish(time, geog2D, sigmaLatitude, sigmaLongitude, sigmaCovariance);
		}

		public void Publish(TimeSpan systemTime, Geographic2D inputGeo2D)
		{
			Publish(systemTime, inputGeo2D, Length.Invalid, Length.Invalid, Area.Invalid);
		}

		public void Publish(TimeSpan systemTime, Geographic2D inputGeo2D, 
			Length sigmaLatitude, Length sigmaLongitude)
		{
            Publish(systemTime, inputGeo2D, sigmaLatitude, sigmaLongitude, Area.Invalid);
        }

		public void Publish(TimeSpan systemTime, Geographic2D inputGeo2D, 
			Length sigmaLatitude, Length sigmaLongitude, Area covariance)
		{
			// An invalid position is dropped without notice, and neither source publishes it.
			if (!inputGeo2D.IsValid)
			{
				return;
			}
			EnsureValid(inputGeo2D);

			var inputGeographicObservation = new Geographic2DObservation(
					systemTime, 
					inputGeo2D, 
					sigmaLatitude, 
					sigmaLongitude, 
					covariance
				);
			// The input observation is published before any conversion, so it still goes out when
			// the CRS is null or the conversion fails.
			inputDataSource.Publish(inputGeographicObservation);
			if (InputGeographic2DCrs == null)
			{
				return;
			}
			// Only a valid conversion reaches the working source. Sigmas and covariance are copied
			// unchanged, not transformed.
			var workingGeo2D = InputGeographic2DCrs.ToWorking(inputGeo2D);
            if (!workingGeo2D.IsValid)
			{
				return;
			}
            var workingGeographicObservation = new Geographic2DObservation(
					systemTime, 
					workingGeo2D, 
					sigmaLatitude, 
					sigmaLongitude, 
					covariance
				);
            workingDataSource.Publish(workingGeographicObservation);
        }

		/// <summary>
		/// Builds an input observation without publishing it. The latitude and longitude are taken
		/// to be in the current input CRS.
		/// </summary>
		public Geographic2DObservation GetInput(TimeSpan systemTime, Latitude inpugLatitude, Longitude inputLongitude,
			Length sigmaLatitude, Length sigmaLongitude, Area covariance)
		{
			return new Geographic2DObservation(systemTime, 
				new Geographic2D(inpugLatitude, inputLongitude, InputGeographic2DCrs.CrsCode), 
				sigmaLatitude, 
				sigmaLongitude, 
				covariance);
		}

		/// <summary>
		/// Converts an observation without publishing it, keeping its time and uncertainties.
		/// Unlike Publish, it returns an invalid result as it is.
		/// </summary>
		public Geographic2DObservation GetWorking(Geographic2DObservation input)
		{
			var working = InputGeographic2DCrs.ToWorking(input.Geographic2D);
			return new Geographic2DObservation(input.SystemTime, working, 
				input.SigmaLatitude, input.SigmaLongitude, input.CovarianceLatLon);
		}

        /// <summary>
        /// Removes the Removing handler so that the CRS can be removed once this source is gone.
        /// The class declares no IDisposable, so nothing calls this automatically.
        /// </summary>
        public void Dispose()
        {
			if (inputGeographic2DCrs != null)
			{
				inputGeographic2DCrs.Removing -= OnGeodesyRemoving;
			}
		}
	}
}
