/*
 * Base connection that owns a set of user observations and publishes them on a timer.
 * Configuration arrives as a UserObservationSourceConfig, from XML, from the network or from the
 * editor through UpdateConfig. ApplyConfig reconciles that config against the live observations by
 * Id, adding, updating or replacing each one and keeping the child data sources of DataSource in
 * step. Load must run before OnLoaded, so the observations exist when the two-second loop starts
 * publishing every enabled one. Subclasses supply IsLocal and the serialization type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;

namespace ElleVo.ConnectionService.UserObservationConnection.Models
{
    internal abstract class UserObservationSource : IConnection
    {
        private readonly AsyncProcessingLoop asyncProcessingLoop;
        private readonly List<UserObservation> userObservations;

        protected UserObservationSource(Guid id)
        {
            SourceConfig = new UserObservationSourceConfig {Id = id};

            userObservations = new List<UserObservation>();

            DataSource = DataSourceFactory.Create(this);

            GuidanceObject = null;
            TextItem = null;

            ConnectionViewModelFactory = new NetworkObservationViewModelFactory(this);

            asyncProcessingLoop = new AsyncProcessingLoop {Interval = TimeSpan.FromSeconds(2)};
        }

        public XElement ToXElement(XName name)
        {
            var element = SourceConfig.ToXElement(name);
            // UserObservationSourceFactory.CreateConnection reads this Type attribute to choose
            // between the local and the remote class.
            element.Add(
                new XAttribute("Version", "1.0"),
                new XAttribute("Type", GetSerializationTypeName()));
            return element;
        }

        public XElement ToNetworkXElement(XName name)
        {
            return null;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            SourceConfig.FromXElement(element);
        }

        public XElement ToStateXElement(XName name)
        {
            return null;
        }

        public void ApplyNetworkConfiguration(XElement element)
        {
            // The network config is parsed into a fresh object rather than into SourceConfig, so
            // ApplyConfig can diff it against the observations still running. Passing true leaves
            // IsUpdated false for this remote change.
            var sourceConfig = new UserObservationSourceConfig();
            sourceConfig.FromXElement(element);
            UpdateConfig(sourceConfig, true);
        }

        public UserObservationSourceConfig SourceConfig { get; private set; }

        public Guid Id => SourceConfig.Id;
        public string Name => SourceConfig.Name;
        public string Description => SourceConfig.Description;

        public string RowVersion
        {
            get => SourceConfig.RowVersion;
            set => SourceConfig.RowVersion = value;
        }

        public bool IsUpdated
        {
            get => SourceConfig.IsUpdated;
            set => SourceConfig.IsUpdated = value;
        }

        public IReadOnlyList<UserObservation> UserObservations => userObservations;

        public DataSource DataSource { get; }
        public GuidanceObject GuidanceObject { get; }
        public TextItem TextItem { get; }
        public IConnectionViewModelFactory ConnectionViewModelFactory { get; protected set; }

        public IDataLink CreateNetworkServiceClient(IWebServiceController networkService)
        {
            return null;
        }

        public abstract bool IsLocal { get; }

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            // Handlers run on the application dispatcher, and an exception from any of them is
            // swallowed there rather than reaching the caller of UpdateConfig.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    ConfigChanged?.Invoke(this, EventArgs.Empty);
                }
                catch
                {
                    // ignored
                }
            });
        }

        public void Load()
        {
            ApplyConfig(SourceConfig);
        }

        public void OnLoaded()
        {
            asyncProcessingLoop.Start(DoWorkAsync, CancellationToken.None);
        }

        public void Unload()
        {
            asyncProcessingLoop.Stop();
        }

        public void OnUnloaded()
        {
        }

        internal void UpdateConfig(UserObservationSourceConfig sourceConfig, bool isRemoteUpdate = false)
        {
            // The observations are reconciled before SourceConfig is replaced, so if ApplyConfig
            // throws, SourceConfig keeps its old value.
            ApplyConfig(sourceConfig);

            SourceConfig = sourceConfig;
            SourceConfig.IsUpdated = !isRemoteUpdate;
            NotifyConfigChanged();
        }

        private void ApplyConfig(UserObservationSourceConfig sourceConfig)
        {
            // ToList materialises the pairs before the loop changes userObservations. Each pair is
            // read as (current, modified): a null current marks a new Id, and a null modified
            // marks an Id that is no longer configured.
            var joinResults = UserObservations.FullOuterJoin(sourceConfig.UserObservations,
                (i, o) => i.Id == o.Id).ToList();

            foreach (var (current, modified) in joinResults)
            {
                if (current == null)
                {
                    // add
                    var conduit = UserObservation.Create(modified);
                    userObservations.Add(conduit);
                    DataSource.AddChild(conduit.GetDataSource());
                }
                else if (modified == null)
                {
                    // remove
                    userObservations.Remove(current);
                    DataSource.RemoveChild(current.GetDataSource());
                }
                else
                {
                    // UpdateConfig throws when the Id or observation type differs, so changing an
                    // observation's type lands in the catch. The catch swaps in a new conduit of
                    // the right generic type, along with its data source.
                    try
                    {
                        current.UpdateConfig(modified);
                    }
                    catch
                    {
                        userObservations.Remove(current);
                        DataSource.RemoveChild(current.GetDataSource());

                        var conduit = UserObservation.Create(modified);
                        userObservations.Add(conduit);
                        DataSource.AddChild(conduit.GetDataSource());
                    }
                }
            }
        }

        private Task DoWorkAsync()
        {
            try
            {
                // Each tick, every enabled observation republishes its current value stamped with
                // the system time. The whole loop sits inside the try, so one failure skips the
                // remaining observations for that tick.
                foreach (var userObservation in userObservations.Where(i => i.IsEnabled))
                    userObservation.Publish(TimeController.SystemNow);
            }
            catch
            {
                // ignored
            }

            return Task.CompletedTask;
        }

        internal abstract string GetSerializationTypeName();
    }
}
