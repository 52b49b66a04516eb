/*
 * Represents a named point at a fixed 3D offset from a vehicle body. It keeps its own rigid-body
 * state, publishes observations and keeps a short trail of past positions. UpdateBodyState is the
 * entry point: it derives this point's state from the vehicle state through LeverArmCalc,
 * publishes each changed observation to DataSource, replaces the stored state, adds to the history
 * queue at most once per HistoryInterval and feeds GuidanceBody. Configuration moves in and out
 * through XML, using the XElement constructor and ToXElement, and through OffsetLocationDTO, using
 * GetConfiguration and SetConfiguration. Changes raise ConfigChanged or HistoryConfigChanged on
 * the WPF application dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;

using ElleVo.Common;
using ElleVo.Common.Collections;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance.Models;
using ElleVo.Maps;
using ElleVo.NavViewCore.Observations;


namespace ElleVo.Vehicles.Models
{
    public class OffsetLocation
        : IUniqueLocation,
          IUniqueName,
          IDisposable,
          ILoadable,
          IConfigChanged,
          ILeverArm,
          IHaveBodyState
    {
        /// <summary>
        /// These bounds are enforced by the HistoryLength and HistoryInterval setters, which clamp
        /// out-of-range values instead of rejecting them.
        /// </summary>
        internal const int MinHistoryLength = 1;
        internal const int MaxHistoryLength = 10000;
        internal static TimeSpan MinHistoryInterval = TimeSpan.FromMilliseconds(250.0);
        internal static TimeSpan MaxHistoryInterval = TimeSpan.FromDays(1.0);
        internal const double MinHistorySymbolSize = 1.0;
        internal const double MaxHistorySymbolSize = 25.0;

        /// <summary>
        /// Minimum gap in LastUpdateSystemTime between two history inserts.
        /// </summary>
        private TimeSpan historyInterval;
        private readonly int historyLength;
        /// <summary>
        /// Holds the LastUpdateSystemTime of the last history insert or pop. It stays null until
        /// then, so the first eligible update inserts without waiting.
        /// </summary>
        private TimeSpan? lastHistoryInsertSystemTime;
        /// <summary>
        /// Bounded queue of projected positions; its Size is what HistoryLength reads and writes.
        /// </summary>
        private FixedSizedConcurrentQueue<Point> positionHistory;

        /// <summary>
        /// Replaced as a whole by each accepted UpdateBodyState. Until then it is the baseline
        /// whose per-component system times decide what gets published again.
        /// </summary>
        private BodyStateObs rigidBodyState;
        

        /// <summary>
        /// Defaults are: history hidden, 30 entries, one every 10 s, an 8-unit square symbol, and a
        /// hidden error ellipse at the TwoD39 confidence level.
        /// </summary>
        public OffsetLocation(Guid id)
        {
            this.Id = id;
            this.Name = "Offset";

            this.rigidBodyState = new BodyStateObs();
            this.Offset = new Engineering3D();
            this.SigmaOffset = new Engineering3D();

            this.DataSource = DataSourceFactory.CreateBodyStateSource(this, 30);
            this.GuidanceBody = new GuidanceBody(this);

            this.historyInterval = TimeSpan.FromSeconds(10.0);
            this.historyLength = 30;
            this.positionHistory = new FixedSizedConcurrentQueue<Point>(this.historyLength);

            this.HistoryConfig = new SymbolEntityConfig();
            this.HistoryConfig.Symbol.Symbol = EntitySymbolType.Square;
            this.HistoryConfig.Symbol.Size = 2.0;
            this.HistoryConfig.IsVisible = false;

            this.SymbolConfig = new SymbolTextEntityConfig();
            this.SymbolConfig.Symbol.Symbol = EntitySymbolType.Square;
            this.SymbolConfig.Symbol.Size = 8.0;
            this.SymbolConfig.Text.IsVisible = false;

            this.ErrorEllipseConfig = new AnnotatedEllipseEntityConfig();
            this.ErrorEllipseConfig.Text.IsVisible = false;
            this.ErrorEllipseConfig.IsVisible = false;
            this.ErrorEllipseConfig.Ellipse.ConfidenceLevel = ConfidenceLevels.Create(ConfidenceLevelOptions.TwoD39);
            this.ToleranceOption = ToleranceOption.ErrorEllipse;

            this.FixedRadius = Length.Empty;
        }

        /// <summary>
        /// Loads on top of the defaults set by the Guid constructor. The Id attribute is required,
        /// because casting a missing attribute to Guid throws. SigmaOffset and FixedRadius are
        /// optional. Each config section is loaded in its own try block, so a bad section leaves
        /// only that part at its defaults.
        /// </summary>
        public OffsetLocation(XElement element)
            : this((Guid)element.Attribute("Id"))
        {
            this.Name = element.GetElementValue("Name");
            this.Description = element.GetElementValue("Description");
            this.Offset = new Engineering3D(element.Element("Offset"));
            this.SigmaOffset = element.Element("SigmaOffset") != null ? new Engineering3D(element.Element("SigmaOffset")) : new Engineering3D();
            this.ToleranceOption = element.GetElementValue("ToleranceOption", ToleranceOption.ErrorEllipse);
            this.FixedRadius = element.Element("FixedRadius") != null ? new Length(element.Element("FixedRadius")) : Length.Empty;

            try
            {
                this.HistoryConfig.FromXElement(element.Element("HistoryConfig"));
            }
            catch
            {
                // ignored
            }

            try
            {
                // HistoryConfig is read first so that, when there is no IsHistoryEnabled element,
                // its loaded visibility is kept. Values go through the clamping setters: a
                // HistoryLength of 0 becomes 1, and an interval of 100 ms becomes 250 ms. If any
                // line here throws, the rest of this block is skipped.
                this.IsHistoryEnabled = (bool?)element.Element("IsHistoryEnabled") ?? this.HistoryConfig.IsVisible;
                this.HistoryLength = (int?)element.Element("HistoryLength") ?? this.HistoryLength;
                this.HistoryInterval = (TimeSpan?)element.Element("HistoryInterval") ?? this.HistoryInterval;
                this.HistoryConfig.Symbol.Size = (int?)element.Element("HistorySymbolSize") ?? this.HistoryConfig.Symbol.Size;
            }
            catch
            {
                // ignored
            }

            try
            {
                this.SymbolConfig.FromXElement(element.Element("Symbol"));
            }
            catch
            {
                // ignored
            }

            try
            {
                this.ErrorEllipseConfig.FromXElement(element.Element("ErrorEllipse"));
            }
            catch
            {
                // ignored
            }
        }


        /// <summary>
        /// Writes the element that the XElement constructor reads back. Config sections are skipped
        /// when null, while FixedRadius is always written, as Length.Empty if unset.
        /// IsHistoryEnabled is not written, so on reload it comes from the HistoryConfig
        /// visibility.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var xelem = new XElement(name,
                                     new XAttribute("Version", "1.0"),
                                     new XAttribute("Id", this.Id),
                                     new XElement("Name", this.Name),
                                     new XElement("Description", this.Description),
                                     this.Offset.ToXElement("Offset"),
                                     this.SigmaOffset.ToXElement("SigmaOffset"),
                                     new XElement("HistoryLength", this.HistoryLength),
                                     new XElement("HistoryInterval", this.HistoryInterval));

            if (this.SymbolConfig != null)
                xelem.Add(this.SymbolConfig.ToXElement("Symbol"));

            if (this.ErrorEllipseConfig != null)
                xelem.Add(this.ErrorEllipseConfig.ToXElement("ErrorEllipse"));

            if (this.HistoryConfig != null)
                xelem.Add(this.HistoryConfig.ToXElement("HistoryConfig"));

            xelem.Add(this.FixedRadius.ToXElement("FixedRadius"));
            xelem.Add(new XElement("ToleranceOption", this.ToleranceOption));

            return xelem;
        }

        public Guid Id { get; private set; }

        public string Name { get; set; }

        public string Description { get; protected set; }

        public Engineering3D Offset { get; protected set; }

        public Engineering3D SigmaOffset { get; protected set; }

        public bool IsEmpty => this.Offset.IsEmpty;

        public bool IsValid => this.Offset.IsValid;

        public BodyStateDataSource DataSource { get; protected set; }

        public GuidanceBody GuidanceBody { get; protected set; }

        /// <summary>
        /// These position getters read the current rigid-body state, so they change only when
        /// UpdateBodyState accepts an update.
        /// </summary>
        public ElleVo.Common.Coordinates.Geographic2D Geographic2D => this.RigidBodyState.Geographic2D;

        public ElleVo.Common.Coordinates.Projected2D Projected2D => this.RigidBodyState.Projected2D;

        public Length Elevation => this.RigidBodyState.Elevation;

        public TimeSpan LastUpdateSystemTime { get; protected set; }

        /// <summary>
        /// Returns the queue itself, not a snapshot.
        /// </summary>
        public IEnumerable<Point> PositionHistory => this.positionHistory;

        public bool IsHistoryEnabled
        {
            // Stored as HistoryConfig.IsVisible rather than in a separate field. Setting the same
            // value does nothing. Turning it off drains the queue before HistoryConfigChanged
            // fires.
            get => this.HistoryConfig.IsVisible;
            protected set
            {
                if (this.HistoryConfig.IsVisible != value)
                {
                    this.HistoryConfig.IsVisible = value;

                    if (!value)
                    {
                        while (this.positionHistory.TryDequeue(out var _))
                        {
                        }
                    }

                    this.NotifyHistoryConfigChanged();
                }
            }
        }

        public int HistoryLength
        {
            // The length lives in the queue's Size, and the setter clamps it to 1..10000.
            get => this.positionHistory.Size;
            protected set => this.positionHistory.Size = MathHelpers.Clamp(value, MinHistoryLength, MaxHistoryLength);
        }

        public TimeSpan HistoryInterval
        {
            get => this.historyInterval;
            protected set => this.historyInterval = MathHelpers.Clamp(value, MinHistoryInterval, MaxHistoryInterval);
        }

        /// <summary>
        /// Write-only: applies one color to the symbol, its text and the history symbols.
        /// </summary>
        public System.Windows.Media.Color DefaultColor
        {
            set
            {
                this.SymbolConfig.Symbol.Color = value;
                this.SymbolConfig.Text.Color = value;
                this.HistoryConfig.Symbol.Color = value;
            }
        }

        public ElleVo.Maps.SymbolTextEntityConfig SymbolConfig { get; set; }

        public AnnotatedEllipseEntityConfig ErrorEllipseConfig { get; set; }

        public SymbolEntityConfig HistoryConfig { get; set; }

        public IBodyState RigidBodyState => this.rigidBodyState;

        /// <summary>
        /// The concrete object behind RigidBodyState, read by OffsetTextItem.UpdateData.
        /// </summary>
        internal BodyStateObs BodyStateObs => this.rigidBodyState;

        public Length FixedRadius { get; set; }

        public ToleranceOption ToleranceOption { get; set; }

        /// <summary>
        /// Copies the configuration into a DTO, building new config instances from the current
        /// ones. A null ErrorEllipseConfig stays null.
        /// </summary>
        public OffsetLocationDTO GetConfiguration()
        {
            return new OffsetLocationDTO(this.Id)
            {
                Name = this.Name,
                Description = this.Description,
                Offset = new Engineering3D(this.Offset),
                SigmaOffset = new Engineering3D(this.SigmaOffset),
                HistoryInterval = this.HistoryInterval,
                HistoryLength = this.HistoryLength,
                HistoryConfig = new SymbolEntityConfig(this.HistoryConfig),
                SymbolConfig = new SymbolTextEntityConfig(this.SymbolConfig),
                ErrorEllipseConfig = this.ErrorEllipseConfig == null ? null : new AnnotatedEllipseEntityConfig(this.ErrorEllipseConfig),
                FixedRadius = this.FixedRadius,
                ToleranceOption = this.ToleranceOption,
            };
        }


        /// <summary>
        /// Applies a DTO in two separate groups, and each group raises its own event only when
        /// something in it differs. In the first group, Offset, SigmaOffset and ErrorEllipseConfig
        /// are assigned from the DTO as they are, while SymbolConfig gets a new instance built from
        /// it. History values go through the clamping setters, so a DTO HistoryLength of 20000 is
        /// stored as 10000.
        /// </summary>
        public void SetConfiguration(OffsetLocationDTO dto)
        {
            if (this.Name != dto.Name || this.Description != dto.Description || 
                this.Offset != dto.Offset || this.SigmaOffset != dto.SigmaOffset || 
                this.SymbolConfig != dto.SymbolConfig || this.ErrorEllipseConfig != dto.ErrorEllipseConfig || 
                this.ToleranceOption != dto.ToleranceOption || this.FixedRadius != dto.FixedRadius)
            {
                this.Name = dto.Name;
                this.Description = dto.Description;
                this.Offset = dto.Offset;
                this.SigmaOffset = dto.SigmaOffset;
                this.SymbolConfig = new SymbolTextEntityConfig(dto.SymbolConfig);
                this.ErrorEllipseConfig = dto.ErrorEllipseConfig;
                this.ToleranceOption = dto.ToleranceOption;
                this.FixedRadius = dto.FixedRadius;
                this.NotifyConfigChanged();
            }

            if (this.HistoryInterval != dto.HistoryInterval ||
                this.HistoryLength != dto.HistoryLength ||
                !this.HistoryConfig.Equals(dto.HistoryConfig))
            {
                this.HistoryInterval = dto.HistoryInterval;
                this.HistoryLength = dto.HistoryLength;
                this.HistoryConfig = new SymbolEntityConfig(dto.HistoryConfig);
                this.NotifyHistoryConfigChanged();
            }
        }

        /// <summary>
        /// Input with an invalid 2D position is ignored, leaving state, history and guidance
        /// unchanged.
        /// </summary>
        public void UpdateBodyState(BodyStateObs bodyState)
        {
            if (!bodyState.Geographic2D.IsValid)
            {
                return;
            }

            // Calculate the lever-arm which returns a new rigid-body state.
            var newRigidBodyState = LeverArmCalc.CalculateLeverArm(bodyState, this, true);

            // Each observation is published only when it is valid and its system time differs from
            // the stored state, so parts that have not changed since the last update are not sent
            // again. These checks compare against the old state, so they must run before it is
            // replaced below.
            if (newRigidBodyState.Heading.IsValid && newRigidBodyState.HeadingSystemTime != this.rigidBodyState.HeadingSystemTime)
            {
                this.DataSource.PublishObservation(newRigidBodyState.HeadingObservation);
            }

            if (newRigidBodyState.Pitch.IsValid && newRigidBodyState.Roll.IsValid && newRigidBodyState.PitchRollSystemTime != this.rigidBodyState.PitchRollSystemTime)
            {
                this.DataSource.PublishObservation(newRigidBodyState.PitchRollObservation);
            }

            if (newRigidBodyState.VelocityEast.IsValid && newRigidBodyState.VelocityNorth.IsValid && newRigidBodyState.VelocityUp.IsValid &&
                newRigidBodyState.LinearVelocitySystemTime != this.rigidBodyState.LinearVelocitySystemTime)
            {
                this.DataSource.PublishObservation(newRigidBodyState.LinearVelocityObservation);
            }

            if (newRigidBodyState.Elevation.IsValid && newRigidBodyState.ElevationSystemTime != this.rigidBodyState.ElevationSystemTime)
            {
                this.DataSource.PublishObservation(newRigidBodyState.ElevationObservation);
            }

            if (newRigidBodyState.Geographic2D.IsValid && newRigidBodyState.Geographic2DSystemTime != this.rigidBodyState.Geographic2DSystemTime)
            {
                this.DataSource.PublishObservation(newRigidBodyState.Geographic2DObservation);
            }


            // Now we can update our rigid-body state.
            this.rigidBodyState = newRigidBodyState;
            // Uses the input's system time, which also drives the history interval check.
            this.LastUpdateSystemTime = bodyState.SystemTime;


            // The condition reduces to: offset empty, or heading valid. A non-empty offset with no
            // valid heading goes to the else branch instead of updating history and guidance.
            if (this.Offset.IsEmpty || (!this.Offset.IsEmpty && newRigidBodyState.Heading.IsValid))
            {
                //NOTE: don't like that this this is just in a method instead of on a background thread.
                if (this.IsHistoryEnabled)
                {
                    // Inserts when nothing has been inserted yet or a full interval has passed.
                    // For example, with a 10 s interval and the last insert at 100 s, an update at
                    // 109 s is skipped, while one at 110 s is stored and becomes the new mark.
                    if (this.lastHistoryInsertSystemTime.HasValue && this.LastUpdateSystemTime - this.lastHistoryInsertSystemTime.Value >= this.historyInterval ||
                        !this.lastHistoryInsertSystemTime.HasValue)
                    {
                        if (newRigidBodyState.Geographic2D.IsValid)
                        {
                            positionHistory.Enqueue(newRigidBodyState.Projected2D.ToPoint());
                            this.lastHistoryInsertSystemTime = this.LastUpdateSystemTime;
                        }
                    }
                }

                // Guidance is updated whether or not history is enabled.
                this.GuidanceBody.UpdateFromBodyState(newRigidBodyState);
            }
            else
            {
                // Remove the most recent location BUG #96.
                this.positionHistory.Pop();
                // Resetting the mark makes the next insert wait a full interval from this update;
                // GuidanceBody is not updated in this branch.
                this.lastHistoryInsertSystemTime = this.LastUpdateSystemTime;
            }
        }

        /// <summary>
        /// Empties the queue without raising HistoryConfigChanged and without resetting the insert
        /// mark.
        /// </summary>
        public void ClearHistory()
        {
            this.positionHistory.Clear();
        }

        public void ToggleHistory(bool enableHistory)
        {
            this.IsHistoryEnabled = enableHistory;
        }

        public override string ToString()
        {
            return String.Format("{0}: {1}", this.Name, this.Offset.ToString());
        }

        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Raises ConfigChanged on the WPF application dispatcher without blocking. The handler is
        /// captured first so that a concurrent unsubscribe cannot null it, and any exception from a
        /// handler is swallowed.
        /// </summary>
        public void NotifyConfigChanged()
        {
            var handler = ConfigChanged;
            if (handler != null)
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, EventArgs.Empty);
                    }
                    catch
                    {
                    }
                });
        }

        public event EventHandler<EventArgs> HistoryConfigChanged;

        /// <summary>
        /// Same dispatch pattern as NotifyConfigChanged, used for changes to history settings.
        /// </summary>
        protected void NotifyHistoryConfigChanged()
        {
            var handler = this.HistoryConfigChanged;
            if (handler != null)
                System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    try
                    {
                        handler(this, EventArgs.Empty);
                    }
                    catch
                    {
                    }
                });
        }

        private void OnGuidanceHostConfigurationChanged(object sender, EventArgs e)
        {
            this.NotifyConfigChanged();
        }

        public event EventHandler<EventArgs> StateChanged;

        private void NotifyStateChanged()
        {
            var handler = this.StateChanged;
            try
            {
                handler?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Disposes only DataSource; GuidanceBody and the history queue are left as they are.
        /// </summary>
        public void Dispose()
        {
            this.DataSource.Dispose();
        }

        #region ILoadable Implementation

        /// <summary>
        /// The ILoadable hooks do nothing for this type.
        /// </summary>
        public void Load()
        {
        }

        public void OnLoaded()
        {
        }

        public void Unload()
        {
        }
        public void OnUnloaded()
        {
        }

        #endregion ILoadable Implementation
    }
}
