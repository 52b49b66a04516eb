/*
 * Base node of a tree of data sources that carries identity, configuration, publishing switches
 * and the events shared by its typed subclasses. Children are kept in a list guarded by padLock
 * and handed out as snapshots. AddChild links a node, copies the parent's publishing-disabled
 * flag, renumbers levels and raises ChildAdded; RemoveChild and the Parent setter unlink nodes and
 * raise Removed and ChildRemoved. Setting DataSentenceType rebuilds the children from the type's
 * attributes, one typed child per declared observation type. Observations published on a node are
 * routed down to the child whose ObservationType matches, and data sentences are raised as
 * NewDataSentence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.Events;
using ElleVo.Common.Helpers;
using Caliburn.Micro;

namespace ElleVo.NavViewCore.Observations
{
    public class DataSource : IUniqueName, IHaveConfigurationContext, IDisposable
    {
        /// <summary>
        /// Guards the children list; Children copies the list under this lock so callers can
        /// enumerate while other threads add or remove.
        /// </summary>
        private readonly object padLock;
        private readonly IUniqueName source;
        /// <summary>
        /// Depth in the tree: 0 for an unattached node, and the parent's level plus one after
        /// AddChild.
        /// </summary>
        private int level;
        private readonly IXSerializable configSerializer;
        private Type dataSentenceType;
        protected bool isSelectable;
        private DataSource parent;
        private readonly List<DataSource> children;
        private bool isPublishingDisabled;

        /// <summary>
        /// These delegates default to returning null, so callers can invoke them without a null
        /// check.
        /// </summary>
        public Func<object> CreateConfigurationContext { get; set; } = () => null;

        public Func<object> ViewConfigurationContext { get; set; } = () => null;
        public Func<object> Configuration { get; set; } = () => null;

        public DataSource(IUniqueName source,
                          IXSerializable configSerializer = null,
                          Type dataSentenceType = null)
        {
            this.padLock = new object();
            this.source = source;
            this.configSerializer = configSerializer;
            this.children = new List<DataSource>();

            this.level = 0;
            // The children list and its lock must exist before this assignment, because the
            // DataSentenceType setter clears and rebuilds children; with the default null type the
            // setter does nothing.
            this.DataSentenceType = dataSentenceType;
            this.TimeOut = TimeSpan.FromSeconds(10);
            this.isSelectable = false;
        }
        /// <summary>
        /// Returns null when no serializer was supplied; ConfigFromXElement likewise ignores the
        /// element in that case.
        /// </summary>
        public XElement ConfigToXElement(XName name)
        {
            if (configSerializer != null)
            {
                return configSerializer.ToXElement(name);
            }

            return null;
        }

        public void ConfigFromXElement(XElement element)
        {
            if (configSerializer != null)
            {
                configSerializer.FromXElement(element);
            }
        }

        #region IUniqueName

        public Guid Id { get { return this.source.Id; } }

        public string Name { get { return this.source.Name; } }

        public string Description { get { return this.source.Description; } }

        public int Level { get { return this.level; } }

        public object Tag { get; set; }

        public bool UseWorkerThread { get; set; }

        #endregion

        public IUniqueName Source { get { return this.source; } }

        /// <summary>
        /// Walks up through every ancestor and prefixes its name. Slashes inside ancestor names
        /// become dashes so that '/' only separates levels: a child Position under a root named
        /// GPS/1 gives GPS-1/Position. The node's own name is not altered.
        /// </summary>
        public string FullName
        {
            get
            {
                string fullName = Name;
                for (var parent = Parent; parent != null; parent = parent.Parent)
                {
                    fullName = parent.Name.Replace('/', '-') + "/" + fullName;
                }
                return fullName;
            }
        }

        public string Path { get { return FullName; } }

        public DataSource Parent
        {
            get { return this.parent; }
            // Only detaches this node from the old parent and stores the new one; it does not add
            // the node to the new parent's children, which AddChild does after setting it.
            protected set
            {
                // Assigning the current parent again returns early, so no removal events fire.
                if (value == this.Parent)
                {
                    return;
                }

                if (this.parent != null)
                {
                    this.parent.RemoveChild(this);
                }

                this.parent = value;
            }
        }

        /// <summary>
        /// Recurses up the Parent chain; a node without a parent is its own root.
        /// </summary>
        public DataSource Root { get { return Parent != null ? Parent.Root : this; } }

        public bool IsSelectable { get { return this.isSelectable; } }

        public virtual IEnumerable<DataSource> Children
        {
            get
            {
                lock (padLock)
                {
                    return children.ToArray();
                }
            }
        }

        /// <summary>
        /// Lazy depth-first pre-order walk: this node first, then each child's subtree, read from a
        /// snapshot of each Children list.
        /// </summary>
        public IEnumerable<DataSource> All
        {
            get
            {
                yield return this;
                foreach (var child in this.Children)
                {
                    foreach (var item in child.All)
                    {
                        yield return item;
                    }
                }
            }
        }

        private void SetLevel(int value)
        {
            this.level = value;
        }

        public void AddChild(DataSource item)
        {
            // Setting Parent first detaches the item from any previous parent, which raises that
            // parent's ChildRemoved; adding it again to the same parent leaves it in place.
            item.Parent = this;

            lock (padLock)
            {
                // Duplicates are not inserted, but ChildAdded below is still raised for them.
                if (!this.children.Contains(item))
                {
                    // The new child inherits this node's disabled state, and its setter pushes
                    // that state on to the child's own descendants.
                    item.IsPublishingDisabled = this.IsPublishingDisabled;
                    this.children.Add(item);
                    // All yields the item before its descendants, so each parent's level is
                    // already updated when its children read it: with this node at level 1, the
                    // item becomes 2 and its existing child becomes 3.
                    foreach (var descendant in item.All)
                    {
                        descendant.SetLevel(descendant.Parent.Level + 1);
                    }
                }
            }

            NotifyChildAdded(item);
        }

        private void AddChildOfType(Type observationType, IUniqueName source)
        {
            // Types not derived from Observation are skipped silently; any other type gets a
            // DataSource<T> closed over it, created without a config serializer.
            if (typeof(Observation).IsAssignableFrom(observationType))
            {
                var child = (DataSource) Activator.CreateInstance(typeof(DataSource<>).MakeGenericType(observationType), source, null);
                AddChild(child);
            }
        }

        public DataSource<T> AddChild<T>(string staticName, string displayName = null, string description = null) where T : Observation
        {
            // The child's identity is created from this node's Id together with staticName; the
            // overloads taking a Func use a display-name function instead of a fixed string.
            var source = UniqueName.CreateForNamespace(Id, staticName, displayName, description);
            var child = DataSource<T>.Create(source);
            AddChild(child);

            return child;
        }
        public DataSource<T> AddChild<T>(string staticName, Func<string> displayNameFunc, string description = null) where T : Observation
        {
            var source = DynamicUniqueName.CreateForNamespace(Id, staticName, displayNameFunc, description);
            var child = DataSource<T>.Create(source);
            AddChild(child);

            return child;
        }

        public CachedDataSource<T> AddCacheableChild<T>(string staticName, string displayName = null, string description = null) where T : Observation
        {
            var source = UniqueName.CreateForNamespace(Id, staticName, displayName, description);
            var child = new CachedDataSource<T>(source);
            AddChild(child);

            return child;
        }

        public CachedDataSource<T> AddCacheableChild<T>(string staticName, Func<string> displayNameFunc, string description = null) where T : Observation
        {
            var source = DynamicUniqueName.CreateForNamespace(Id, staticName, displayNameFunc, description);
            var child = new CachedDataSource<T>(source);
            AddChild(child);

            return child;
        }

        /// <summary>
        /// The default capacity of 5 equals the archive's minimum, and ArchiveDataSource clamps any
        /// value given.
        /// </summary>
        public ArchiveDataSource<TU> AddArchiveChild<TU>(string staticName, string displayName = null, string description = null, int capacity = 5) where TU : Observation, ILerp<TU>
        {
            var source = UniqueName.CreateForNamespace(Id, staticName, displayName, description);
            var child = new ArchiveDataSource<TU>(source, capacity);
            AddChild(child);

            return child;
        }

        public ArchiveDataSource<TU> AddArchiveChild<TU>(string staticName, Func<string> displayNameFunc, string description = null, int capacity = 5) where TU : Observation, ILerp<TU>
        {
            var source = DynamicUniqueName.CreateForNamespace(Id, staticName, displayNameFunc, description);
            var child = new ArchiveDataSource<TU>(source, capacity);
            AddChild(child);

            return child;
        }

        public DataSource AddChild(string staticName, string displayName = null, string description = null)
        {
            var source = UniqueName.CreateForNamespace(Id, staticName, displayName, description);
            var child = new DataSource(source);
            AddChild(child);

            return child;
        }

        /// <summary>
        /// Unlike the other factory methods this one does not call AddChild: the new source gets
        /// this node's config serializer but has no parent and does not appear in Children.
        /// </summary>
        public DataSentenceDataSource<T> AddChildDataSentenceDataSource<T>(string staticName, string displayName = null, string description = null) where T : DataSentence
        {
            var source = UniqueName.CreateForNamespace(Id, staticName, displayName, description);
            return new DataSentenceDataSource<T>(source, this.configSerializer);
        }

        /// <summary>
        /// Leaves the item's Parent pointing at this node. The events are raised after the lock is
        /// released, first the item's Removed and then this node's ChildRemoved, even when the item
        /// was not in the list.
        /// </summary>
        public void RemoveChild(DataSource item)
        {
            lock (padLock)
            {
                this.children.Remove(item);
            }
            item.NotifyRemoved();
            NotifyChildRemoved(item);
        }

        /// <summary>
        /// Shared placeholder with the empty Guid, like the None fields on the typed sources.
        /// </summary>
        public static DataSource Empty = new DataSource(new UniqueName("None", Guid.Empty));

        #region Data Sentence

        public Type DataSentenceType
        {
            get { return this.dataSentenceType; }
            internal set
            {
                // A null type is ignored, so the previous type and children stay as they are.
                if (value != null)
                {
                    this.dataSentenceType = value;
                    
                    // Children is read again after each removal because it returns a snapshot.
                    // Every existing child is detached, including children that were not created
                    // from attributes.
                    DataSource child = Children.FirstOrDefault();

                    while (child != null)
                    {
                        this.RemoveChild(child);
                        child = Children.FirstOrDefault();
                    }

                    var attributes = dataSentenceType.GetCustomAttributes(true);

                    foreach (var att in attributes)
                    {
                        ObservationTypesAttribute o = att as ObservationTypesAttribute;

                        if (o != null)
                        {
                            // Each flag set in the attribute's mask, other than None, becomes one
                            // typed child whose Guid is derived from this node's Id and the flag's
                            // name.
                            var observationTypes = o.ObservationTypes.MaskToList();

                            foreach (ObservationType item in observationTypes)
                            {
                                if (item != ElleVo.NavViewCore.Observations.ObservationType.None)
                                {
                                    IUniqueName name = new UniqueName(item.ToString(), GuidUtility.Create(this.source.Id, item.ToString()));

                                    this.AddChildOfType(ObservationTypes.GetObservationObjectType(item), name);
                                }
                            }
                        }
                        
                        // A descriptor attribute overwrites DataSentenceDescriptor, so when
                        // several are present the last one seen wins.
                        DataSentenceDescriptorAttribute d = att as DataSentenceDescriptorAttribute;

                        if (d != null)
                        {
                            this.DataSentenceDescriptor = d.Descriptor;
                        }
                    }
                }
            }
        }

        public string DataSentenceDescriptor { get; protected set; }

        /// <summary>
        /// Plain nodes report null; DataSource&lt;T&gt; overrides this with T, which routing and
        /// UpdateObservationTypes compare against.
        /// </summary>
        public virtual Type ObservationType { get { return null; } }

        #endregion

        public bool IsPublishingDisabled
        {
            get { return isPublishingDisabled; }
            set
            {
                // Setting a descendant runs that descendant's setter too, which walks its own
                // subtree; the equality check turns the later visits from this loop into no-ops.
                if (isPublishingDisabled != value)
                {
                    this.isPublishingDisabled = value;
                    foreach (var child in this.All)
                    {
                        child.IsPublishingDisabled = this.isPublishingDisabled;
                    }
                }
            }
        }

        public TimeSpan TimeOut { get; set; }

        /// <summary>
        /// This raises NewDataSentence, not the DataSentenceReceived event of
        /// DataSentenceDataSource&lt;T&gt;, and passes the sentence to handlers as given, null
        /// included, whatever IsPublishingDisabled holds.
        /// </summary>
        public void PublishDataSentence(DataSentence dataSentence)
        {
            if (UseWorkerThread)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    NotifyNewDataSentence(dataSentence);
                });
            }
            else
            {
                NotifyNewDataSentence(dataSentence);
            }
        }

        [Obsolete("PublishObservation is deprecated, please use Publish(T observation) instead.")]
        public virtual void PublishObservation(Observation observation)
        {
            // Routing is by exact runtime type. Without a Tag the first child of that type gets
            // the observation. With a Tag the child's Name must also contain it, so after
            // AddObservationType(type, "Aft") the child named TypeName(Aft) matches tag Aft. When
            // no child matches, the observation is dropped.
            if (string.IsNullOrEmpty(observation.Tag))
            {
                var child = Children.FirstOrDefault(s => s.ObservationType == observation.GetType());
                if (child != null)
                {
                    child.PublishObservation(observation);
                    return;
                }
            }
            else
            {
                var child = Children.FirstOrDefault(s => s.ObservationType == observation.GetType() && s.Name.Contains(observation.Tag));
                if (child != null)
                {
                    child.PublishObservation(observation);
                }
            }
        }

        public void UpdateDataSentenceType(Type type)
        {
            // Comparing first keeps the setter from clearing and rebuilding every child when the
            // type is unchanged.
            if (DataSentenceType != type)
            {
                DataSentenceType = type;
            }
        }

        public void UpdateObservationTypes(IList<Type> observationTypes)
        {
            // Adds a child for each listed type that has none yet; AddChildOfType skips types not
            // derived from Observation.
            foreach (Type obsType in observationTypes)
            {
                if (!Children.Any(i => i.ObservationType == obsType))
                {
                    IUniqueName name = new UniqueName(obsType.Name, GuidUtility.Create(source.Id, obsType.Name));
                    AddChildOfType(obsType, name);
                }
            }

            // Iterates a snapshot, so removing from the list inside the loop is allowed. Children
            // whose type is not listed, including plain nodes whose ObservationType is null, leave
            // the list directly: no Removed or ChildRemoved event is raised and their Parent stays
            // set.
            foreach (DataSource ds in Children)
            {
                if (!observationTypes.Any(i => i == ds.ObservationType))
                {
                    this.children.Remove(ds);
                }
            }
        }

        public void UpdateObservationTypes(Type observationType)
        {
            // Adds without looking for an existing child of that type, so repeated calls create
            // several children with the same name and Guid.
            IUniqueName name = new UniqueName(observationType.Name, GuidUtility.Create(source.Id, observationType.Name));

            AddChildOfType(observationType, name);
        }

        public void AddObservationType(Type obsType, string name = null)
        {
            string childName = obsType.Name;
            if (!string.IsNullOrEmpty(name))
            {
                // The name is also stored in this node's Tag, overwriting any earlier value; for a
                // type named Heading and the name Aft, the child is named Heading(Aft).
                Tag = name;
                childName += string.Format("({0})", name);
            }
            IUniqueName uniqueName = new UniqueName(childName, GuidUtility.Create(source.Id, childName));

            AddChildOfType(obsType, uniqueName);
        }

        /// <summary>
        /// Computes the same name and Guid that AddObservationType would give a child, without
        /// adding a child or touching Tag, so callers can match an existing child.
        /// </summary>
        public static IUniqueName GetUniqueName(IUniqueName source, Type obsType, string name = null)
        {
            string childName = obsType.Name;
            if (!string.IsNullOrEmpty(name))
            {
                childName += string.Format("({0})", name);
            }
            return new UniqueName(childName, GuidUtility.Create(source.Id, childName));
        }

        public event EventHandler<EventArgs> Removed;

        /// <summary>
        /// The handler is copied to a local before the null check. Any exception is swallowed, and
        /// because the multicast delegate is invoked in one call, a throwing handler stops the
        /// handlers after it.
        /// </summary>
        private void NotifyRemoved()
        {
            EventHandler<EventArgs> removed = Removed;
            // ReSharper disable once RedundantNameQualifier
            if (removed != null)
            {
                try
                {
                    removed(this, EventArgs.Empty);
                }
                catch { }
            }
        }

        public event EventHandler<EventArgs<DataSource>> ChildAdded;

        /// <summary>
        /// Same pattern as NotifyRemoved: one swallowed call, so a throwing handler stops the
        /// handlers after it; NotifyChildRemoved below works the same way.
        /// </summary>
        private void NotifyChildAdded(DataSource child)
        {
            // ReSharper disable once RedundantNameQualifier
            EventHandler<EventArgs<DataSource>> handler = ChildAdded;
            if (handler != null)
            {
                try
                {
                    handler(this, new EventArgs<DataSource>(child));
                }
                catch { }
            }
        }

        public event EventHandler<EventArgs<DataSource>> ChildRemoved;

        private void NotifyChildRemoved(DataSource child)
        {
            EventHandler<EventArgs<DataSource>> handler = ChildRemoved;
            if (handler != null)
            {
                try
                {
                    handler(this, new EventArgs<DataSource>(child));
                }
                catch { }
            }
        }

        public event EventHandler<DataSentenceEventArgs> NewDataSentence;

        protected void NotifyNewDataSentence(DataSentence dataSentence)
        {
            EventHandler<DataSentenceEventArgs> newData = NewDataSentence;
            if (newData != null)
            {
                DataSentenceEventArgs args = new DataSentenceEventArgs(dataSentence);

                // Each handler runs in its own try block, so a failure is written to the trace and
                // the remaining handlers still run.
                foreach (EventHandler<DataSentenceEventArgs> h in newData.GetInvocationList())
                {
                    try
                    {
                        h(this, args);
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine(e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the children recursively but leaves them in the list and attached. Only
        /// NewDataSentence is cleared here; Removed, ChildAdded and ChildRemoved keep their
        /// handlers.
        /// </summary>
        public virtual void Dispose()
        {
            this.NewDataSentence = null;
            foreach (var child in this.children)
            {
                child.Dispose();
            }
        }

        public IDataSourceObserver<T> CreateObservationObserver<T>(Action<object, T> onNewObservation) where T : Observation
        {
            // Builds an ObservationObserver<T> through reflection, passing this node and the
            // callback to its constructor, and returns it as IDataSourceObserver<T>.
            return (IDataSourceObserver<T>) Activator.CreateInstance(typeof(ObservationObserver<>).MakeGenericType(typeof(T)),
                                                                      this,
                                                                      onNewObservation);
        }

        public override string ToString()
        {
            return $"{Name}: {Id.ToString()}";
        }
        public void CanRemove(Action<bool> callback)
        {
        }

        public void TryRemove(bool? dialogResult = default)
        {
        }

        /// <summary>
        /// Unlike the other configuration delegates this one has no default and stays null until
        /// assigned.
        /// </summary>
        public Action<object> DeactivateConfigurationContext { get; set; }
    }
}
