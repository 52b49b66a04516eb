/*
 * Keeps a process-wide registry of data sources in a single instance held by a nested class, with
 * one lock guarding the list. When the IoC container returns an ITextItemService, each added or
 * removed source is mirrored in a text item tree. Readers get snapshots, tree view models with
 * optional check marks, or a flattened walk over every source's All sequence. Typed lookups yield
 * a None placeholder first and fall back to None instead of null. Extension methods wrap results
 * in ObservableCollection, and ObservationSource is a bindable tree node with a name, children,
 * selection state and a command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Packaging;
using System.Linq;
using System.Windows.Input;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.ViewModel;

namespace ElleVo.NavViewCore.Observations
{
    public sealed class RealTimeObservationService
    {
        /// <summary>
        /// Used as the namespace when the unique name of the root "Observations" text item is
        /// created.
        /// </summary>
        public static Guid ServiceId = new Guid("D95404DC-A0DA-43F7-AB31-C859AD65355A");

        /// <summary>
        /// Guards dataSources and the matching text item children. Every member that touches the
        /// list takes this lock, either directly or through AllDataSources.
        /// </summary>
        private readonly object dataLock = new object();
        /// <summary>
        /// Stays null when no text item service was found at construction; the members that use it
        /// check for null first.
        /// </summary>
        private TextItem dataSourceTexItem;
        private List<DataSource> dataSources;

        /// <summary>
        /// The constructor is private, so the only instance is the one Nested creates. It resolves
        /// the text service through Caliburn.Micro's IoC and registers one root text item for all
        /// sources.
        /// </summary>
        private RealTimeObservationService()
        {
            dataSources = new List<DataSource>();
            var manager = Caliburn.Micro.IoC.Get<ITextItemService>();
            if (manager != null)
            {
                dataSourceTexItem = new TextItem(UniqueName.CreateForNamespace(ServiceId, "Observations"));
                manager.Add(dataSourceTexItem);
            }
        }

        public static RealTimeObservationService Instance { get { return Nested.instance; } }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while sources are being
        /// added or removed.
        /// </summary>
        public IEnumerable<DataSource> DataSources
        {
            get
            {
                var list = new List<DataSource>();
                lock (dataLock)
                {
                    list.AddRange(dataSources);
                }
                return list;
            }
        }

        /// <summary>
        /// Wraps each registered top-level source in a new HierarchicalDataSource under the same
        /// lock.
        /// </summary>
        public IEnumerable<HierarchicalDataSource> HierarchicalDataSourceObjects
        {
            get
            {
                var list = new List<HierarchicalDataSource>();
                lock (dataLock)
                {
                    foreach (var dataSource in dataSources)
                    {
                        list.Add(new HierarchicalDataSource(dataSource));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Builds and initializes one tree view model per registered source, returning a new
        /// collection on each call.
        /// </summary>
        public ObservableCollection<DataSourceTreeViewModel> GetDataSourceTreeViewModel()
        {
            var list = new ObservableCollection<DataSourceTreeViewModel>();
            lock (dataLock)
            {
                foreach (var ds in dataSources)
                {
                    var dataSourceVM = new DataSourceTreeViewModel(ds);
                    dataSourceVM.Initialize();
                    list.Add(dataSourceVM);
                }
            }
            return list;
        }

        /// <summary>
        /// Works like the parameterless overload, then checks every node in each tree whose Id is
        /// in selectedItems. Ids that are not found are ignored, and nodes are only ever checked,
        /// never cleared.
        /// </summary>
        public ObservableCollection<DataSourceTreeViewModel> GetDataSourceTreeViewModel(HashSet<Guid> selectedItems)
        {
            var list = new ObservableCollection<DataSourceTreeViewModel>();
            lock (dataLock)
            {
                foreach (var ds in dataSources)
                {
                    var dataSourceVM = new DataSourceTreeViewModel(ds);
                    dataSourceVM.Initialize();
                    foreach (var item in dataSourceVM.All)
                    {
                        if (selectedItems.Contains(item.Id))
                        {
                            item.IsChecked = true;
                        }
                    }
                    list.Add(dataSourceVM);
                }
            }
            return list;
        }

        /// <summary>
        /// A source whose Id is already registered is ignored, so adding the same id twice keeps
        /// the first one. A text item is added only for a new source.
        /// </summary>
        public void AddDataSource(DataSource item)
        {
            lock (dataLock)
            {
                if (dataSources.FirstOrDefault(i => i.Id == item.Id) == null)
                {
                    dataSources.Add(item);
                    dataSourceTexItem?.AddItem(DataSourceTextFactory.Create(item));
                }
            }
        }

        /// <summary>
        /// A null item returns early. Otherwise the source is removed from the list, then the text
        /// child with the same Id is removed if one exists.
        /// </summary>
        public void RemoveDataSource(DataSource item)
        {
            if (item == null) return;

            lock (dataLock)
            {
                dataSources.Remove(item);
                var textItem = dataSourceTexItem?.Children.FirstOrDefault(i => i.Id == item.Id);
                if (textItem != null)
                {
                    dataSourceTexItem.RemoveItem(textItem);
                }
            }
        }

        /// <summary>
        /// This is an iterator, so the lock is taken on the first MoveNext and held until
        /// enumeration ends or the enumerator is disposed. Null sources are skipped, and each
        /// remaining source contributes its All sequence.
        /// </summary>
        public IEnumerable<DataSource> AllDataSources
        {
            get
            {
                lock (dataLock)
                {
                    foreach (var ds in dataSources)
                    {
                        if (ds != null)
                        {
                            foreach (var item in ds.All)
                            {
                                yield return item;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always yields DataSource&lt;T&gt;.None first, then every item in the flattened walk that
        /// is a DataSource&lt;T&gt;, so lists built from it begin with the None entry.
        /// </summary>
        public IEnumerable<DataSource<T>> AllDataSourcesOfType<T>() where T : Observation
        {
            yield return DataSource<T>.None;
            foreach (var item in Instance.AllDataSources.OfType<DataSource<T>>())
            {
                yield return item;
            }
        }
        /// <summary>
        /// Works like AllDataSourcesOfType for Geographic2DObservation, but drops
        /// Geographic2DDataSource entries whose published 2D CRS code differs from the working code
        /// in Geodesy. Other DataSource&lt;Geographic2DObservation&gt; types pass through
        /// unchecked.
        /// </summary>
        public IEnumerable<DataSource<Geographic2DObservation>> AllWorkingGeographic2DDataSources()
        {
            yield return DataSource<Geographic2DObservation>.None;
            foreach (var item in Instance.AllDataSources.OfType<DataSource<Geographic2DObservation>>())
            {
                if (item is Geographic2DDataSource ds && ds.PublishGeog2DCrsCode != Geodetics.Geodesy.Instance.Working.Geog2DCrsCode)
                    continue;

                yield return item;
            }
        }

        /// <summary>
        /// A null id gives None. Otherwise the first match by Id is returned, or None when nothing
        /// matches.
        /// </summary>
        public static DataSource<T> FindDataSource<T>(Guid? id) where T : Observation
        {
            if (!id.HasValue)
                return DataSource<T>.None;

            return Instance.AllDataSourcesOfType<T>().FirstOrDefault(i => i.Id == id) ?? DataSource<T>.None;
        }

        /// <summary>
        /// Follows the same pattern as AllDataSourcesOfType, for BodyStateDataSource.
        /// </summary>
        public IEnumerable<BodyStateDataSource> AllBodyStateDataSources()
        {
            yield return BodyStateDataSource.None;
            foreach (var item in Instance.AllDataSources.OfType<BodyStateDataSource>())
            {
                yield return item;
            }
        }

        /// <summary>
        /// Searches the flattened walk without a leading None entry, and returns None for a null id
        /// or when nothing matches.
        /// </summary>
        public static BodyStateDataSource FindBodyStateDataSource(Guid? id)
        {
            if (!id.HasValue)
                return BodyStateDataSource.None;

            return Instance.AllDataSources.OfType<BodyStateDataSource>().FirstOrDefault(i => i.Id == id) ?? BodyStateDataSource.None;
        }

        /// <summary>
        /// The result is lazy: the walk, and with it the lock, happens when the result is
        /// enumerated, not when this method returns.
        /// </summary>
        public static IEnumerable<DataSource> FindAllDataSources(HashSet<Guid> ids)
        {
            return Instance.AllDataSources.Where(item => ids.Contains(item.Id));
        }

        public IEnumerable<DataSource> Where(Func<DataSource, bool> predicate)
        {
            lock (dataLock)
            {
                // AllDataSources takes the same lock again on this thread, which Monitor allows.
                // ToArray finishes the walk before the outer lock is released.
                return AllDataSources.Where(predicate).ToArray();
            }
        }

        public DataSource FirstOrDefault(Func<DataSource, bool> match)
        {
            lock (dataLock)
            {
                // FirstOrDefault stops the walk at the first match and disposes the enumerator,
                // which releases the inner lock.
                return AllDataSources.FirstOrDefault(match);
            }
        }

        /// <summary>
        /// The runtime initializes the holder's static field once, which gives a single shared
        /// instance without explicit locking.
        /// </summary>
        private class Nested
        {
            internal static readonly RealTimeObservationService instance = new RealTimeObservationService();
        }
    }

    public static class ObservationSourceExtensions
    {
        /// <summary>
        /// Each call enumerates the items at once and copies them into a new collection.
        /// </summary>
        public static ObservableCollection<DataSource> AsObservableCollection(this IEnumerable<DataSource> items)
        {
            return new ObservableCollection<DataSource>(items);
        }

        public static ObservableCollection<DataSource<T>> AsObservableCollection<T>(this IEnumerable<DataSource<T>> items) where T : Observation
        {
            return new ObservableCollection<DataSource<T>>(items);
        }
    }

    /// <summary>
    /// A bindable tree node whose Children starts as an empty sequence; SortedChildren and
    /// AllItemsInHierarchy enumerate Children directly.
    /// </summary>
    public class ObservationSource : BindableObject
    {
        public ObservationSource()
        {
            Children = Enumerable.Empty<ObservationSource>();
        }
        bool isSelected;

        public string Name { get; set; }
        public IEnumerable<ObservationSource> Children { get; set; }
        /// <summary>
        /// Sorts the children by Name on each read; an empty Children is returned as it is.
        /// </summary>
        public IEnumerable<ObservationSource> SortedChildren
        {
            get => Children.Any() ?
                    Children.OrderBy(s => s.Name) : Children;
        }
        /// <summary>
        /// Walks depth-first in pre-order: this node first, then each child's whole subtree in
        /// Children order, not sorted order.
        /// </summary>
        public IEnumerable<ObservationSource> AllItemsInHierarchy
        {
            get
            {
                yield return this;
                foreach (var child in Children)
                {
                    foreach (var item in child.AllItemsInHierarchy)
                    {
                        yield return item;
                    }
                }
            }
        }
        public bool IsSelected
        {
            get { return isSelected; }
            // Notification is raised only when the value actually changes, so assigning the
            // current value stays silent.
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }
        public bool IsSelectable { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
    }
}
