/*
 * Mirrors a DataSource tree as text items. DataSourceText builds a child through
 * DataSourceTextFactory for each source child, then follows ChildAdded and ChildRemoved to stay in
 * step, and OnCleanup removes those handlers. ObservationDataSourceText adds a per-type
 * ObservationText fed from NewObservation, throttled by SystemTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Configuration;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.NavViewCore.Observations
{
	/// <summary>
	/// Supplies the text item's identity. Name and Description are read live from the source, and
	/// Id is derived from the source Id together with the fixed NamespaceId.
	/// </summary>
	internal class DataSourceTextItemIdRemapper : IUniqueName
	{
		public DataSourceTextItemIdRemapper(DataSource value)
		{
			dataSource = value;
			id = GuidHelpers.Combine(value.Id, NamespaceId);
		}

		public Guid Id => id;
		public string Name => dataSource.Name;
		public string Description => dataSource.Description;

		private static readonly Guid NamespaceId = new Guid("{1C939F97-A350-4EE5-A131-A430E16CECB4}");

		private readonly DataSource dataSource;
		private readonly Guid id;
	}

	public class DataSourceText : TextItem
	{
		public DataSourceText(DataSource item) : base(new DataSourceTextItemIdRemapper(item))
		{
			dataSource = item;

			// The factory result builds its own children the same way, so the whole subtree is
			// mirrored recursively.
			foreach (var child in this.dataSource.Children) {
				AddChild(child);
			}
			this.dataSource.ChildAdded += OnChildAdded;
			this.dataSource.ChildRemoved += OnChildRemoved;
		}

		public DataSource DataSource => dataSource;

		public override IEnumerable<TextItem> SortedChildren => Children.OrderBy(s => s.Name);

		private void OnChildAdded(object sender, EventArgs<DataSource> e)
		{
			AddChild(e.Value);
		}

		private void OnChildRemoved(object sender, EventArgs<DataSource> e)
		{
			if (e != null && e.Value != null)
			{
				RemoveChild(e.Value);
			}
		}

		private void AddChild(DataSource item)
		{
			AddItem(DataSourceTextFactory.Create(item));
		}

		public void RemoveChild(DataSource item)
		{
			// Matches by == on the DataSource and removes only the first match found.
			var child = Children.OfType<DataSourceText>().FirstOrDefault(i => i.DataSource == item);
			if (child != null)
			{
				RemoveItem(child);
			}
		}

		protected override void OnCleanup()
		{
			this.dataSource.ChildAdded -= OnChildAdded;
			this.dataSource.ChildRemoved -= OnChildRemoved;

			base.OnCleanup();
		}

		protected readonly DataSource dataSource;
	}

	public class ObservationDataSourceText<T> : DataSourceText where T : Observation
	{
		public ObservationDataSourceText(DataSource<T> item, Func<TextItem, ObservationText<T>> observationTextFactory) :
			base(item)
		{
			// The base constructor has already built the child items at this point. The cached
			// last observation is replayed here, before live NewObservation events are subscribed.
			observationText = observationTextFactory(this);
			if (item is ICachedObservation<T> cached && cached.LastObservation != null)
				OnNewObservation(this, cached.LastObservation);

			item.NewObservation += OnNewObservation;
			UpdateStaleAgeForSelfAndChildren(IoC.Get<IProjectConfiguration>().OperationalParameters.StaleDataAge);
		}

		/// <summary>
		/// With the last accepted observation at 10.0 s, one at 10.4 s (gap 0.4 ≤ 0.5) is rejected
		/// and the reference stays at 10.0 s. One at 10.6 s is accepted and becomes the new
		/// reference. If the subtraction throws, the observation is accepted.
		/// </summary>
		protected bool ShouldUpdate(T observation)
		{
			if (_prevObservation != null) {
				try {
					if (observation.SystemTime - _prevObservation.SystemTime <= _minUpdateInterval) return false;
				} catch {
				}
			}

			_prevObservation = observation;
			return true;
		}

		private void OnNewObservation(object sender, ObservationEventArgs<T> e)
		{
			if (e == null || e.Observation == null)
				return;
			if (!ShouldUpdate(e.Observation))
				return;
			observationText.UpdateData(e.Observation);
		}

		protected override void OnCleanup()
		{
			if (this.dataSource is DataSource<T> ds) {
				ds.NewObservation -= OnNewObservation;
			}

			base.OnCleanup();
		}

		private readonly ObservationText<T> observationText;

		private T _prevObservation = null;
		private TimeSpan _minUpdateInterval = TimeSpan.FromMilliseconds(500);
	}
}
