/*
 * Models a connection made of an ordered chain of child frames that all follow one body pose.
 * Config holds the identity, real-time settings and frame configs, and ApplyConfig matches the
 * live frames against a config by Id, keeping the DataSource and GuidanceObject child trees in
 * step. UpdateBody checks a pose, stores it as State and builds a body-to-world transform. It then
 * passes a running local-to-world matrix through the frames in list order, so each frame's result
 * feeds the next. Load applies the config, OnLoaded starts the input service and refreshes each
 * frame, and Unload stops the service; the two subclasses differ in input service, view models and
 * network role.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.ArticulatedFrameConnection.NetworkServices;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models
{
    internal abstract class ArticulatedFrame : IConnection
    {
        /// <summary>
        /// Live child frames, kept in the order of Config.Frames. A reorder in ApplyConfig replaces
        /// this list instance, so a caller still holding an earlier Frames value keeps seeing the
        /// old order.
        /// </summary>
        private List<Frame> frames;

        //
        // Constructors

        protected ArticulatedFrame(Guid id)
        {
            // Config() gives itself a new Guid, which is overwritten here so the connection keeps
            // the id it was created with.
            this.Config = new Config() { Id = id };
            this.frames = new List<Frame>();
            // DataSource and GuidanceObject must exist before any frame is built, because
            // ApplyConfig attaches each new frame's children to them.
            DataSource = DataSourceFactory.Create(this);
            GuidanceObject = new GuidanceObject(this);
            TextItem = null;
            // State is the shared Invalid sentinel until the first UpdateBody call whose inputs
            // are all valid.
            State = ArticulatedFrameState.Invalid;
        }


        //
        // IXLinqSerializable Implementation
        public XElement ToXElement(XName name)
        {
            var element = Config.ToXElement(name);
            element.Add(new XAttribute("Version", "1.0"));
            // The Type attribute is what ArticulatedFrameFactory reads to choose between the local
            // and the remote subclass.
            element.Add(new XAttribute("Type", GetSerializationTypeName()));
            return element;
        }


        public XElement ToNetworkXElement(XName name) => null;


        /// <summary>
        /// Loads into the current Config in place without calling ApplyConfig, so no frames exist
        /// until Load runs; a null element leaves the config unchanged.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            Config.FromXElement(element);
        }

        public XElement ToStateXElement(XName name) => null;

        /// <summary>
        /// ApplyConfig runs before Config is replaced, so the matching compares the current frames
        /// against the incoming config. Config then takes the source instance itself. A local edit
        /// sets IsUpdated, which clears RowVersion; a remote update passes false, which leaves the
        /// RowVersion read from the incoming XML.
        /// </summary>
        internal void UpdateConfig(Config sourceConfig, bool isRemoteUpdate = false)
        {
            ApplyConfig(sourceConfig);
            Config = sourceConfig;
            Config.IsUpdated = !isRemoteUpdate;
            NotifyConfigChanged();
        }

        public void ApplyNetworkConfiguration(XElement element)
        {
            // A fresh Config fills any element missing from the network XML with its defaults,
            // including a new random Id when Id is absent.
            var config = new Config();
            config.FromXElement(element);
            UpdateConfig(config, isRemoteUpdate: true);
        }


        //
        // IConnection Implementation

        public Config Config { get; private set; }
        public Guid Id => Config.Id;
        public string Name => Config.Name;
        public string Description => Config.Description;
        public string RowVersion { get => Config.RowVersion; set => Config.RowVersion = value; }


        /// <summary>
        /// True exactly when Config.RowVersion is null or empty; see Config.IsUpdated.
        /// </summary>
        public bool IsUpdated { get => Config.IsUpdated; set => Config.IsUpdated = value; }

        public IReadOnlyList<Frame> Frames => frames;

        public ArticulatedFrameInputService InputService { get; protected set; }

        // Note: The following can be considered read-only
        public DataSource DataSource { get; }
        public GuidanceObject GuidanceObject { get; }
        public TextItem TextItem { get; }

        public IConnectionViewModelFactory ConnectionViewModelFactory { get; protected set; }


        public ArticulatedFrameState State { get; private set; }

        public abstract bool IsLocal { get; }

        public abstract IDataLink CreateNetworkServiceClient(IWebServiceController webController);

        //
        // IConfigChanged Implementation

        public event System.EventHandler<System.EventArgs> ConfigChanged;
        public void NotifyConfigChanged()
        {
            // Raised synchronously on the thread that changed the config.
            ConfigChanged?.Invoke(this, System.EventArgs.Empty);
        }


        //
        // IStateChanged Implementation

        /// <summary>
        /// Notifies listeners when the <see cref="State"/> has been updated. 
        /// This event may occur asynchronously,  for example, if when this article frame is driven by a remote input device like a GPS.
        /// </summary>
        public event System.EventHandler<System.EventArgs> StateChanged;

        public void NotifyStateChanged()
        {
            StateChanged?.Invoke(this, System.EventArgs.Empty);
        }


        //
        // ILoadable Implentation

        public void Load()
        {
            ApplyConfig(Config);
        }

        public void OnLoaded()
        {
            // Blocks the caller until the input service has started, then re-applies each frame's
            // own config.
            InputService?.StartAsync(CancellationToken.None).Wait();
            frames.ForEach(i => { i.UpdateConfig(i.Config); });
        }

        public void Unload()
        {
            // Blocks until the input service has stopped.
            InputService?.StopAsync(CancellationToken.None).Wait();
        }

        public void OnUnloaded()
        {
        }

        protected virtual void ApplyConfig(Config sourceConfig)
        {
            // The full outer join pairs each live frame with the config entry of the same Id;
            // ToList fixes the pairs before the loop changes frames. Example: live [A,B] and
            // config [B,C] give A removed, B updated, and C built and appended, leaving [B,C].
            foreach (var (frame, frameConfig) in frames.FullOuterJoin(sourceConfig.Frames, (i, o) => i.Id == o.Id).ToList())
            {
                if (frame == null)
                {
                    var newFrame = Frame.Create(frameConfig!);
                    this.frames.Add(newFrame);
                    DataSource.AddChild(newFrame.DataSource);
                    GuidanceObject.AddChild(newFrame.GuidanceObject);
                }
                else if (frameConfig == null)
                {
                    this.frames.Remove(frame);
                    DataSource.RemoveChild(frame.DataSource);
                    GuidanceObject.RemoveChild(frame.GuidanceObject);
                }
                else
                {
                    // An exception from one frame's update is swallowed so the remaining frames
                    // are still processed; that frame keeps whatever state it reached.
                    try { frame.UpdateConfig(frameConfig); }
                    catch { };
                }
            }

            // Example: live [C,B] against config [B,C] sorts to [B,C]. IndexOf looks up each
            // frame's current Config in sourceConfig.Frames; a frame whose Config is not found
            // there gets -1 and sorts first.
            if (false == frames.Select(i => i.Id).SequenceEqual(sourceConfig.Frames.Select(i => i.Id)))
            {
                // Frame order changed, just re-order it to match the config.
                this.frames = frames.OrderBy(f => sourceConfig.Frames.IndexOf(f.Config)).ToList();
            }
        }


        internal abstract string GetSerializationTypeName();

        internal void UpdateBody(TimeSpan systemTime, Geographic2D geographic2D, Length elevation, Angle heading, Angle pitch, Angle roll, bool isRealTime = true)
        {
            // Any invalid component drops the whole update: State is unchanged and no event is
            // raised.
            if (!geographic2D.IsValid || !elevation.IsValid || !heading.IsValid || !pitch.IsValid || !roll.IsValid)
                return;

            try
            {
                // A new State object replaces the old one rather than mutating it, so a holder of
                // the previous State keeps a consistent snapshot. Its Id stays Guid.Empty.
                State = new ArticulatedFrameState()
                {
                    LastModifiedUtc = TimeController.UtcFromSystem(systemTime),
                    Geographic2D = geographic2D,
                    Elevation = elevation,
                    Heading = heading,
                    Pitch = pitch,
                    Roll = roll
                };
                // The body frame is anchored at the pose's own position on the working ellipsoid,
                // using the configured rotation sequence (ZYX by default). Heading is converted to
                // yaw before the body state is applied.
                var bodyFrame = new BodyCartesian(new LocalCartesian(new Geographic3D(geographic2D, elevation), Geodetics.Geodesy.Instance.Working.Ellipsoid), this.Config.RealTimeConfig.RotationSequence)
                    .WithBodyState(geographic2D, elevation, BodyCartesianExtensions.YawFromHeadingRotation(heading), pitch, roll);
                // Starts as the 4x4 identity. Each frame's ApplyTransform returns the matrix
                // handed to the next frame, so list order defines the kinematic chain.
                var localToWorld = Matrix<double>.Build.DenseIdentity(4);
                var bodyToWorld = bodyFrame.BuildBodyToMappingRigidTransform();

                foreach (var frame in frames)
                {
                    // When isRealTime is false, frames are transformed without refreshing their
                    // real-time observation state.
                    if (isRealTime)
                        frame.UpdateRealTimeObservationState();
                    localToWorld = frame.ApplyTransform(systemTime, localToWorld, bodyToWorld, bodyFrame.LocalCartesian);
                }
                // Raised only after every frame is transformed. An exception skips it even though
                // State has already been replaced.
                NotifyStateChanged();
            }
            catch (Exception e)
            {
                // Only the exception message is traced; the stack trace is lost.
                Trace.WriteLine(e.Message);
            }
        }
    }

    /// <summary>
    /// Articulated frame driven on this machine by a real-time input service and published to the
    /// network.
    /// </summary>
    internal class LocalArticulatedFrame : ArticulatedFrame
    {
        internal const string SerializationTypeName = "LocalArticulatedFrame";

        public LocalArticulatedFrame(Guid id) : base(id)
        {
            this.ConnectionViewModelFactory = new LocalViewModelFactory(this);
            this.InputService = new RealTimeArticulatedFrameInputService(this);
        }

        public override bool IsLocal => true;

        internal override string GetSerializationTypeName() => SerializationTypeName;

        /// <summary>
        /// A null config is ignored. Otherwise the frames are reconciled first, then the input
        /// service receives the same config.
        /// </summary>
        protected override void ApplyConfig(Config config)
        {
            if (config == null)
                return;
            base.ApplyConfig(config);
            this.InputService.ApplyConfig(config);
        }

        public override IDataLink CreateNetworkServiceClient(IWebServiceController webController)
        {
            // Local frames publish their data; the remote subclass subscribes instead.
            return new ArticulatedFrameNetworkPublisher(this, webController);
        }
    }

    /// <summary>
    /// Mirror of a frame published elsewhere, driven by a remote input service and subscribed over
    /// the network.
    /// </summary>
    internal class RemoteArticulatedFrame : ArticulatedFrame
    {
        internal const string SerializationTypeName = "RemoteArticulatedFrame";

        public RemoteArticulatedFrame(Guid id) : base(id)
        {
            this.ConnectionViewModelFactory = new RemoteViewModelFactory(this);
            this.InputService = new RemoteInputService(this);
        }

        public override bool IsLocal => false;

        internal override string GetSerializationTypeName() => SerializationTypeName;

        public override IDataLink CreateNetworkServiceClient(IWebServiceController webController)
        {
            return new ArticulatedFrameNetworkSubscriber(this, webController);
        }
    }

    /// <summary>
    /// Started by OnLoaded and stopped by Unload, both of which block on the returned task.
    /// </summary>
    internal abstract class ArticulatedFrameInputService
    {
        public abstract Task StartAsync(CancellationToken cancellationToken);
        public abstract Task StopAsync(CancellationToken cancellationToken);
        /// <summary>
        /// The default ignores the config. In the code here, only LocalArticulatedFrame.ApplyConfig
        /// calls this method.
        /// </summary>
        public virtual void ApplyConfig(Config config) { ; }
    }
}
