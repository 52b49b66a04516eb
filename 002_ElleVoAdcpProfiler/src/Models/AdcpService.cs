/*
 * Keeps the application's list of continuously running ADCP profiles, exported through MEF both as
 * IAdcpService and as IAdcpProvider. Adding a profile subscribes to its changes and links its
 * DataSource under the service's own. For a ContinuousProfile it also creates one
 * ContinuousProfileUiManager, and removing a profile undoes each of these steps. Profiles persist
 * as ContinuousProfile child elements through ToXElement and FromXElement, and any change to the
 * set or to a single profile is raised as ConfigChanged. Load must run before OnUnloaded, which
 * disposes the view model Load creates. SetRibbon may come before or after profiles are added,
 * because it updates managers that already exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.AdcpProfiler.ViewModels;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Configuration.License;
using ElleVo.Modules.Ribbon;
using ElleVo.NavViewCore.Observations;
using ElleVo.Framework;

namespace ElleVo.AdcpProfiler.Models
{
    [Export(typeof(IAdcpService))]
    [Export(typeof(IAdcpProvider))]
    internal class AdcpService : IAdcpService, IUniqueName
    {
        /// <summary>
        /// Fixed value returned by Id, so the service has the same identity every time it is
        /// created.
        /// </summary>
        private static readonly Guid ServiceId = new Guid("E7CA4F58-094C-421A-B5BC-EA4044868BF1");

        private readonly IAppConfiguration config;
        private AdcpMap3DCollectionViewModel map3DVM;
        /// <summary>
        /// Holds the registered profiles. Items wraps this list live, while AdcpProfiles copies it.
        /// </summary>
        private readonly List<IAdcpProfile> continuousProfiles;
        /// <summary>
        /// Holds at most one manager per ContinuousProfile, matched by reference. Profiles of other
        /// types have no entry here.
        /// </summary>
        private readonly List<ContinuousProfileUiManager> profileUiManagers = new List<ContinuousProfileUiManager>();
        /// <summary>
        /// Stays null until SetRibbon is called. Managers created before then get a null Ribbon,
        /// and SetRibbon fills it in later.
        /// </summary>
        private IRibbon ribbon;

        [ImportingConstructor]
        public AdcpService(IAppConfiguration config)
        {
            this.config = config;
            DataSource = DataSourceFactory.Create(this);
            continuousProfiles = new List<IAdcpProfile>();
        }

        public string Name => "ADCP Profiles";
        public Guid Id => ServiceId;
        public string Description => "Service to manage continuously running ADCP profiles";
        public DataSource DataSource { get; }

        /// <summary>
        /// This is a read-only view over the live list, not a copy. Enumerating it while Add or
        /// Remove runs throws, so give Remove(IEnumerable) a snapshot such as AdcpProfiles rather
        /// than Items itself.
        /// </summary>
        public IList<IAdcpProfile> Items => continuousProfiles.AsReadOnly();

        public IEnumerable<IAdcpProfile> AdcpProfiles
        {
            get
            {
                // ToArray takes a snapshot, so callers may add or remove profiles while iterating.
                foreach (var p in continuousProfiles.ToArray())
                {
                    yield return p;
                }
            }
        }

        public void Add(IAdcpProfile item)
        {
            // The profile is registered first, then Added and ConfigChanged are raised, so
            // handlers already find it in the list. Nothing rejects a duplicate: adding the same
            // instance twice lists it twice and subscribes to it twice.
            HandleAdd(item);
            Added?.Invoke(this, new EventArgs<IAdcpProfile>(item));
            NotifyConfigChanged();
        }

        private void HandleAdd(IAdcpProfile item)
        {
            item.ConfigChanged += OnItemChanged;
            continuousProfiles.Add(item);
            DataSource.AddChild(item.DataSource);

            AddUi(item);
        }

        private void AddUi(IAdcpProfile item)
        {
            // Only ContinuousProfile instances get a UI manager; other profile types are tracked
            // without one.
            if (item is ContinuousProfile cp)
            {
                // Prevent multiple uis for the same profile
                var ui = profileUiManagers.FirstOrDefault(i => ReferenceEquals(i.ContinuousProfile, item));
                if (ui == null)
                {
                    var manager = new ContinuousProfileUiManager(cp);
                    manager.Ribbon = ribbon;
                    manager.LoadWorkspace();
                    profileUiManagers.Add(manager);
                }
            }
        }

        public void Add(IEnumerable<IAdcpProfile> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Remove(IAdcpProfile item)
        {
            // Removed is raised inside HandleRemove, before the UI manager is unloaded.
            HandleRemove(item);
            RemoveUi(item);
            NotifyConfigChanged();
        }

        private void HandleRemove(IAdcpProfile item)
        {
            // List.Remove does nothing for an item that is not present, but the unsubscribe,
            // Unload, RemoveChild and Removed steps below still run on it.
            continuousProfiles.Remove(item);
            item.ConfigChanged -= OnItemChanged;
            item.Unload();
            DataSource.RemoveChild(item.DataSource);
            Removed?.Invoke(this, new EventArgs<IAdcpProfile>(item));
        }

        private void RemoveUi(IAdcpProfile item)
        {
            if (item is ContinuousProfile cp)
            {
                var removed = profileUiManagers.FirstOrDefault(i => ReferenceEquals(i.ContinuousProfile, item));
                if (removed != null)
                {
                    removed.UnloadWorkspace();
                    profileUiManagers.Remove(removed);
                }
            }
        }


        public void Remove(IEnumerable<IAdcpProfile> removedItems)
        {
            // Each Remove call changes continuousProfiles, so removedItems must not be a live view
            // of that list.
            foreach (var item in removedItems)
            {
                Remove(item);
            }
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            foreach (var item in Items)
            {
                // This element name must match the one FromXElement reads back.
                element.Add(item.ToXElement("ContinuousProfile"));
            }
            return element;
        }

        /// <summary>
        /// Adds to the existing profiles without clearing them. It calls HandleAdd directly, so
        /// neither Added nor ConfigChanged is raised while loading.
        /// </summary>
        public void FromXElement(XElement element)
        {
            foreach (var item in element.Elements("ContinuousProfile"))
            {
                // The explicit Guid conversion throws if the Id child is missing or not a Guid.
                // That stops the load partway, with earlier profiles already added.
                var id = (Guid)item.Element(nameof(IUniqueName.Id));
                HandleAdd(AdcpFactory.Create(id, item, config));
            }
        }

        #region ILoadable

        public void Load()
        {
            // The view model is built here, so Load must run before OnUnloaded disposes it.
            map3DVM = new AdcpMap3DCollectionViewModel(this);
            RealTimeObservationService.Instance.AddDataSource(DataSource);
        }

        public void OnLoaded()
        {
            foreach (var item in continuousProfiles)
            {
                item.Load();
            }
        }

        public void Unload()
        {
            DataSource.Dispose();
        }

        public void OnUnloaded()
        {
            // A snapshot is needed because HandleRemove shrinks the list. Each profile raises
            // Removed, but its UI manager is left in place and no ConfigChanged is raised.
            foreach (var item in Items.ToArray())
            {
                HandleRemove(item);
            }
            map3DVM.Dispose();
        }

        #endregion

        public void SetRibbon(IRibbon value)
        {
            this.ribbon = value;

            // Managers created before the ribbon was known receive it now and reload their
            // workspace.
            foreach (var manager in profileUiManagers)
            {
                manager.Ribbon = value;
                manager.LoadWorkspace();
            }
        }

        #region IAdcpProvider


        /// <summary>
        /// Returns false when no configuration was injected.
        /// </summary>
        public bool IsFeatureLicensed => config?.AppFeatures.HasAdcpProfiling ?? false;
        public event EventHandler<EventArgs<IAdcpProfile>> Added;
        public event EventHandler<EventArgs<IAdcpProfile>> Removed;
        #endregion

        #region IConfigChanged
        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Forwards a change in any single profile as a change to the whole service configuration.
        /// </summary>
        private void OnItemChanged(object sender, EventArgs e)
        {
            NotifyConfigChanged();
        }
        #endregion
    }
}
