using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Models
{
	/// <summary>
	/// Used to notify a data source service when a new observation arrives.
	/// </summary>
	class ObservationCallback : IObservationCallback
	{
		private Func<DataModels.DataSource, Observation, bool> observationCallback;
		private DataModels.DataSource dataSource;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dataSource">The data source</param>
		/// <param name="observationCallback">The method to be called when a new observation is available.  
		/// This method should return true if the new observation was accept, otherwise return false.</param>
		public ObservationCallback(DataModels.DataSource dataSource, Func<DataModels.DataSource, Observation, bool> observationCallback)
		{
			// Both arguments are required. The exception carries no parameter name, so it does not
			// tell which one was null.
			if (dataSource == null || observationCallback == null)
			{
				throw new ArgumentNullException();
			}

			this.dataSource = dataSource;
			this.observationCallback = observationCallback;
		}

		/// <summary>
		/// Method to receive notifications via the IObservationCallback interface
		/// </summary>
		/// <param name="observation">The new observation</param>
		/// <returns>True if the observation was accepted</returns>
		public bool OnObservation(Observation observation)
		{
			// ObservationCollector<T> counts the returned value as Accepted or Rejected.
			return observationCallback(dataSource, observation);
		}
	}
}
