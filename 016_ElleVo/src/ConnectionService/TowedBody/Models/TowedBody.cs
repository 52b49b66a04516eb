/*
 * Base for towed body connections, holding the config, a tree of data sources and the latest
 * calculation state. The constructor adds children for layback and reference heading, and a Target
 * group holding a working-CRS 2D position and an elevation. UpdateState stores a new state and
 * publishes each valid value to its matching source, stamped with system time, then raises
 * StateChanged. UpdateConfig first lets subclasses apply a config, then replaces the current one
 * and raises ConfigChanged. The FollowState classes are small holders of follow modes whose
 * positions start as Invalid.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using System;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.TowedBody.Models
{
    internal abstract class FollowState
    {
        protected FollowState()
        {
        }
    }

    internal class FollowStateUninitialized : FollowState
    {
        public FollowStateUninitialized()
            : base()
        {
        }
    }

    internal class InitializeHeading : FollowState
    {
        public InitializeHeading()
            : base()
        {
        }
        public Geographic2D TargetGeographic2D { get; set; } = Geographic2D.Invalid;
    }

    internal class Tracking : FollowState
    {
        public Tracking()
            : base()
        {
        }

        public Geographic3D ReferencePosition { get; set; } = Geographic3D.Invalid;
        public Geographic3D TargetPosition { get; set; } = Geographic3D.Invalid;
    }

    internal abstract class TowedBody : IConnection, IAcceptCoordinatesFactory
    {
        private readonly DataSource<DistanceObservation> laybackDataSource;
        private readonly DataSource<HeadingObservation> directionDataSource;
        private readonly WorkingGeographic2DDataSource targetGeographic2DDataSource;
        private readonly DataSource<ElevationObservation> targetElevationDataSource;

        public abstract bool IsLocal { get; }
        public abstract IDataLink CreateNetworkServiceClient(IWebServiceController webController);
        internal abstract string GetSerializationTypeName();

        public abstract void SetInitialHeading(Geographic2D geographic2D);

        protected TowedBody(Guid id)
        {
            // Only the Id is set here, so the other config values keep their defaults until
            // FromXElement or UpdateConfig replaces them.
            Config = new Config()
            {
                Id = id,
            };

            // The root data source is created before any child, because every child below is
            // attached to it.
            DataSource = DataSourceFactory.Create(this);

            laybackDataSource = DataSource.AddChild<DistanceObservation>("Layback", "Layback");
            directionDataSource = DataSource.AddChild<HeadingObservation>("ReferenceHeading", "Reference Heading");

            var targetDataSource = DataSource.AddChild("Target");

            // The display name is built by a lambda, so it shows the working CRS name and code
            // that apply when it is read.
            targetGeographic2DDataSource = new WorkingGeographic2DDataSource(Id,
                "WorkingGeographic2D",
                () => $"Geo2D ({Geodesy.Instance.Working.Geog2DCrsName}-{Geodesy.Instance.Working.Geog2DCrsCode}) (Working)");

            targetDataSource.AddChild(targetGeographic2DDataSource);
            targetElevationDataSource = targetDataSource.AddChild<ElevationObservation>("Elevation", "Elevation");

            GuidanceObject = new GuidanceObject(this);

            // TextItem is left null here, and the property has no setter.
            TextItem = null;
        }

        /// <summary>
        /// The element holds the serialized config plus Version and a Type attribute naming the
        /// subclass that wrote it.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);

            element.Add(new XAttribute("Version", "1.0"));
            element.Add(new XAttribute("Type", GetSerializationTypeName()));

            return element;
        }

        public XElement ToNetworkXElement(XName name)
        {
            return null;
        }

        public void FromXElement(XElement element)
        {
            if (element is null)
            {
                return;
            }

            Config.FromXElement(element);
        }

        public XElement ToStateXElement(XName name)
        {
            return null;
        }

        /// <summary>
        /// A fresh config is read from the element and applied as a remote update, so IsUpdated
        /// ends up false.
        /// </summary>
        public void ApplyNetworkConfiguration(XElement element)
        {
            var config = new Config();
            config.FromXElement(element);

            UpdateConfig(config, isRemoteUpdate: true);
        }

        public Config Config { get; private set; }

        public Guid Id => Config.Id;
        public string Name => Config.Name;
        public string Description => Config.Description;

        /// <summary>
        /// These pass through to Config, so they follow whichever config object UpdateConfig
        /// installed last.
        /// </summary>
        public string RowVersion { get => Config.RowVersion; set => Config.RowVersion = value; }
        public bool IsUpdated { get => Config.IsUpdated; set => Config.IsUpdated = value; }

        public DataSource DataSource { get; }
        public GuidanceObject GuidanceObject { get; }
        public TextItem TextItem { get; }

        public IConnectionViewModelFactory ConnectionViewModelFactory { get; protected set; }

        public CalculationState State { get; private set; }

        public event EventHandler<EventArgs> ConfigChanged;
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> StateChanged;
        public void NotifyStateChanged()
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Load()
        {
            ApplyConfig(Config);
        }

        public virtual void OnLoaded()
        {
        }

        public virtual void Unload()
        {
        }

        public virtual void OnUnloaded()
        {
        }

        public IAcceptCoordinates CreateAcceptCoordinates()
        {
            return new TowedBodyAcceptCoordinates(this);
        }

        /// <summary>
        /// ApplyConfig runs before Config is replaced, so an override can compare newConfig with
        /// the still-current Config. IsUpdated ends up true for local edits and false for remote
        /// ones; ApplyNetworkConfiguration, for example, leaves it false.
        /// </summary>
        internal void UpdateConfig(Config config, bool isRemoteUpdate = false)
        {
            ApplyConfig(config);

            Config = config;
            Config.IsUpdated = !isRemoteUpdate;
            NotifyConfigChanged();
        }

        protected virtual void ApplyConfig(Config newConfig)
        {
        }

        /// <summary>
        /// Heading initialization needs an enabled body and a nonzero algorithm; a disabled body,
        /// or an algorithm of 0, returns false.
        /// </summary>
        public bool CanInitializeHeading => Config.IsEnabled && Config.Algorithm != 0;

        public void UpdateState(TimeSpan systemTime, CalculationState state)
        {
            // A null state is stored as CalculationState.Invalid, so State is never null after an
            // update, and StateChanged is still raised.
            State = state ?? CalculationState.Invalid;

            PublishObservations(systemTime, state);
            NotifyStateChanged();
        }

        private void PublishObservations(TimeSpan systemTime, CalculationState state)
        {
            // Nothing is published for null or for the shared Invalid instance. The check compares
            // references, so it matches only that exact object.
            if (state is null || ReferenceEquals(state, CalculationState.Invalid))
            {
                return;
            }

            // Each value is checked on its own, so a partly valid state still publishes its valid
            // parts.
            if (state.Layback.IsValid)
            {
                laybackDataSource.Publish(new DistanceObservation(systemTime, state.Layback));
            }

            if (state.ReferenceHeading.IsValid)
            {
                directionDataSource.Publish(new HeadingObservation(systemTime, state.ReferenceHeading));
            }

            if (state.TargetElevation.IsValid)
            {
                targetElevationDataSource.Publish(new ElevationObservation(systemTime, state.TargetElevation));
            }

            if (state.TargetGeographic2D is not null && state.TargetGeographic2D.IsValid)
            {
                targetGeographic2DDataSource.Publish(new Geographic2DObservation(systemTime, state.TargetGeographic2D));
            }
        }
    }
}
