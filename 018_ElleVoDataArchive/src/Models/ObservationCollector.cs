using System;
using System.Xml.Linq;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Models
{
	/// <summary>
	/// Collects observations and provides a test for whether an observation will be accepted
	/// </summary>
	class ObservationCollector : IObservationCollector
	{
		private DataSource obsDataSource;
		/// <summary>
		/// Null until RegisterObservationCallback is called. Protected so the typed subclass can
		/// deliver through it.
		/// </summary>
		protected IObservationCallback observationCallback;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="obsDataSource">Observation data source</param>
		public ObservationCollector(DataSource obsDataSource)
		{
			this.obsDataSource = obsDataSource;
		}

		public Guid Id
		{
			get => obsDataSource.Id;
		}

		public string Name
		{
			get => obsDataSource.Name;
		}
		public string Description
		{
			get => obsDataSource.Description;
		}

		/// <summary>
		/// Gets the wrapped data source
		/// </summary>
		public DataSource DataSource
		{
			get => obsDataSource;
		}

		/// <summary>
		/// The element is always named "DataSource".
		/// </summary>
		public XElement Configuration => obsDataSource.ConfigToXElement("DataSource");

		/// <summary>
		/// Only subclasses change these counters. For a plain collector they stay zero.
		/// </summary>
		public int Accepted { get; protected set; }
		public int Rejected { get; protected set; }
		public int Filtered { get; protected set; }

		/// <summary>
		/// Subscribe to notifications from wrapped data source
		/// </summary>
		public virtual void Subscribe()
		{
		}

		/// <summary>
		/// Unsubscribe from notifications from wrapped data source
		/// </summary>
		public virtual void Unsubscribe()
		{
		}

		public void RegisterObservationCallback(IObservationCallback callback)
		{
			// Replaces any earlier callback, so each collector has at most one.
			observationCallback = callback;
		}

		public virtual void Trigger(TimeSpan systemTime)
		{
		}
	}
}
