/*
 * Abstract base for a guidance calculation between a "from" and a "to" guidance object: it holds
 * the identity, name, description, row version and sharing flag, and round-trips them through XML.
 * Subclasses supply the endpoints, the edit dialog, the text item and the calculation itself. Load
 * starts a loop on the thread pool that waits for TriggerUpdate signals, runs DoCalculation with
 * the current system time, then pauses for MinUpdateInterval. Cleanup cancels that loop and
 * disposes the wait handle, and Remove raises Removing, runs the OnRemoved hook, then raises
 * Removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Guidance.Calculations
{
    public abstract class GuidanceCalculation : BindableObject, IGuidanceCalculation, IUniqueName, IGuardRemoval, IRemovable, IConfigChanged
    {
        /// <summary>
        /// TriggerUpdate sets this handle and the ExecuteAsync loop awaits it before each
        /// calculation.
        /// </summary>
        private readonly AsyncAutoResetEvent _waitHandle = new AsyncAutoResetEvent(false);

        /// <summary>
        /// Pause after every calculation; with the 500 ms default the loop runs at most about two
        /// calculations per second.
        /// </summary>
        protected TimeSpan MinUpdateInterval { get; set; } = TimeSpan.FromMilliseconds(500);

        private string name;
        private string description;
        /// <summary>
        /// Placeholder for a missing endpoint; UpdateName also treats a name containing it as a
        /// default name to rebuild.
        /// </summary>
        private const string InvalidName = "--";

        private readonly DataSource dataSource;
        protected GuidanceCalculationText textItem;

        /// <summary>
        /// Holds the element from the last ToXElement or FromXElement so overrides can add to or
        /// read from it.
        /// </summary>
        protected XElement element;
        private bool isNetworkShared;
        private CancellationTokenSource stoppingCts;

        protected GuidanceCalculation(Guid id)
        {
            Id = id;
            dataSource = DataSourceFactory.Create(this);
            GuidanceObject = new GuidanceObject(this);
        }

        public abstract GuidanceCalculation CreateDuplicate(Guid id);
        public abstract void ApplyConfiguration(XElement element);

        public abstract IGuidanceObject FromItem { get; protected set; }
        public abstract IGuidanceObject ToItem { get; protected set; }
        public abstract IEnumerable<IResult> EditDialog();
        protected abstract GuidanceCalculationText CreateTextItem();
        protected abstract void DoCalculation(TimeSpan systemTime);

        public virtual XElement ToXElement(XName name)
        {
            // Name goes into an XAttribute, which throws on a null value, so Name must be set
            // before saving.
            element = new XElement(name,
                new XAttribute("Type", GetType().Name),
                new XAttribute("Id", Id),
                new XAttribute("Name", Name),
                new XElement("Description", Description));

            // RowVersion and IsNetworkShared are written only when set, and FromXElement reads
            // their absence back as empty and false.
            if (!RowVersion.IsNullOrEmpty())
            {
                element.Add(new XElement("RowVersion", RowVersion));
            }

            if (IsNetworkShared)
            {
                element.Add(new XElement("IsNetworkShared", IsNetworkShared));
            }

            return element;
        }

        public virtual void FromXElement(XElement element)
        {
            if (element == null)
                return;

            this.element = element;
            // The explicit string casts give null for a missing attribute or element, so absent
            // values become empty strings.
            Name = (string)element.Attribute("Name") ?? string.Empty;
            Description = (string)element.Element("Description") ?? string.Empty;
            RowVersion = element.GetElementValue("RowVersion", string.Empty);
            // The nullable bool cast gives null when the element is absent, which maps to false.
            IsNetworkShared = (bool?)element.Element("IsNetworkShared") ?? false;
        }

        public Guid Id { get; private set; }

        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public string Description
        {
            get => description;
            set
            {
                if (description != value)
                {
                    description = value;
                    NotifyOfPropertyChange();
                }
            }
        }
        public string RowVersion { get; set; }

        /// <summary>
        /// True when no row version is stored; the setter clears RowVersion whatever value is
        /// assigned.
        /// </summary>
        public bool IsUpdated { get => string.IsNullOrEmpty(RowVersion); set => RowVersion = string.Empty; }

        public bool IsNetworkShared
        {
            get => isNetworkShared;
            set
            {
                isNetworkShared = value;
                NotifyOfPropertyChange();
                // NetworkType is derived from this flag, so its change is raised as well.
                NotifyOfPropertyChange(nameof(NetworkType));
            }
        }

        public bool IsSystemGuidance { get; set; }

        public GuidanceObject GuidanceObject { get; private set; }

        public Guidance3DLine GuidanceResult3DLine { get; protected set; }

        public string NetworkType => !IsNetworkShared ? "Local" : "Network";

        public string FromPath => FromItem?.Path ?? InvalidName;

        public string ToPath => ToItem?.Path ?? InvalidName;

        public DataSource DataSource => dataSource;

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public GuidanceCalculationText TextItem => textItem ?? (textItem = CreateTextItem());

        public static string NameAttribute => "@Name";

        public static string DescriptionAttribute => "@Description";

        public virtual string FormatLabel3D() => null;

        public event EventHandler<EventArgs> Updated;

        public void NotifyUpdated()
        {
            Updated?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> ConfigChanged;

        public virtual void NotifyConfigChanged()
        {
            // The handler is copied first so the null check and the call use the same delegate;
            // the call is handed to the application dispatcher.
            EventHandler<EventArgs> handler = ConfigChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() => handler(this, EventArgs.Empty));
            }
        }

        public event EventHandler<EventArgs> Removing;

        public event EventHandler<EventArgs> Removed;

        public void Remove()
        {
            if (Removing != null)
            {
                Removing(this, EventArgs.Empty);
            }

            OnRemoved();

            if (Removed != null)
            {
                Removed(this, EventArgs.Empty);
            }
        }

        protected virtual void OnRemoved()
        {
        }

        /// <summary>
        /// For example, FromItem named "A" and no ToItem give "A-&gt;--".
        /// </summary>
        protected string GetDefaultName() => $"{FromItem?.Name ?? InvalidName}->{ToItem?.Name ?? InvalidName}";

        /// <summary>
        /// Picks the name to use after an endpoint changes: a blank or default name, or a missing
        /// old or new item, yields a fresh default name. Otherwise the old path is replaced first,
        /// then the old name; e.g. Name "A-&gt;B" with old "B" and new "C" gives "A-&gt;C".
        /// </summary>
        public string UpdateName(IGuidanceObject oldItem, IGuidanceObject newItem)
        {
            if (string.IsNullOrWhiteSpace(Name) ||
                oldItem == null ||
                string.IsNullOrWhiteSpace(oldItem.Name) ||
                newItem == null ||
                Name.Contains(InvalidName))
            {
                return GetDefaultName();
            }
            else if (Name.Contains(oldItem.Path))
            {
                return Name.Replace(oldItem.Path, newItem.Path);
            }
            else if (Name.Contains(oldItem.Name))
            {
                return Name.Replace(oldItem.Name, newItem.Name);
            }

            return Name;
        }

        /// <summary>
        /// The task is not awaited and gets no outside token, so only Cleanup cancelling the linked
        /// source stops the loop.
        /// </summary>
        public virtual void Load()
        {
            // ensure execution on thread pool
            _ = Task.Run(() => ExecuteAsync(CancellationToken.None));
        }

        protected void TriggerUpdate()
        {
            _waitHandle.Set();
        }

        protected async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Stored in a field so Cleanup can cancel a loop that began with
            // CancellationToken.None.
            stoppingCts = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken);

            while (!stoppingCts.IsCancellationRequested)
            {
                try
                {
                    await _waitHandle.WaitOneAsync(stoppingCts.Token);

                    DoCalculation(TimeController.SystemNow);

                    // Checked after the calculation so a loop that is stopping skips the delay.
                    if (stoppingCts.IsCancellationRequested)
                        break;

                    await Task.Delay(MinUpdateInterval, stoppingCts.Token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception)
                {
                }
            }
        }

        public virtual void Cleanup()
        {
            // Cancelling ends ExecuteAsync at its next wait or delay; it does nothing if Load
            // never ran.
            stoppingCts?.Cancel();
            _waitHandle.Dispose();
        }
    }
}
