/*
 * Predicts where a body will be and which way it will face at each configured look-ahead time,
 * from its latest position, heading, and linear and angular velocity and acceleration. Six
 * observers each store the newest observation of one kind in a field. ApplyConfig points the
 * observers at data sources found by Guid and brings the live TimeReference list in line with the
 * config. After OnLoaded, a one-second timer runs DoUpdate, which keeps only valid inputs under
 * two seconds old, publishes a predicted position and heading to each TimeReference, then raises
 * StateChanged.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Calculations.Models;
using ElleVo.Calculations.PredictedPosition.Events;
using ElleVo.Calculations.PredictedPosition.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.MathEx;
using ElleVo.Modules.Explorer.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Calculations.PredictedPosition.Models;

/// <summary>
/// Represents the predicted position calculation.
/// </summary>
internal class PredictedPositionCalculation : ICalculation, IUniqueName, ILoadable
{
    /// <summary>
    /// Written as the Type attribute by ToXElement; the factory compares it to decide whether an
    /// XML element belongs to this calculation.
    /// </summary>
    internal static readonly string CalculationType = "PredictedPosition";
    internal static readonly string CalculationTypeDisplayName = "Predicted Position";
    internal static readonly string CalculationDescription = "Calculates the predicted position of a body (position and heading) given current position, heading and linear and angular velocity.";
    // Observers
    private readonly ObservationObserverEx<Geographic2DObservation> geographic2DObserver;
    private readonly ObservationObserverEx<HeadingObservation> headingObserver;
    private readonly ObservationObserverEx<LinearVelocityObservation> linearVelocityObserver;
    private readonly ObservationObserverEx<LinearAccelerationObservation> linearAccelerationObserver;
    private readonly ObservationObserverEx<AngularVelocityObservation> angularVelocityObserver;
    private readonly ObservationObserverEx<AngularAccelerationObservation> angularAccelerationObserver;
    /// <summary>
    /// Live TimeReference objects, matched to Config.TimeReferences by Id in UpdateTimeReferences
    /// and enumerated by both update loops on every tick.
    /// </summary>
    private readonly List<TimeReference> timeReferences;
    /// <summary>
    /// Parent node under which each TimeReference's own data source is attached and detached.
    /// </summary>
    private readonly DataSource referenceTimesDataSource;
    /// <summary>
    /// Only created in OnLoaded, so it is null before then, which is why Unload uses a
    /// null-conditional dispose.
    /// </summary>
    private NonDriftingTimer updateTimer;
    // Observations
    private Geographic2DObservation geographic2DObservation;
    private LinearVelocityObservation linearVelocityObservation;
    private LinearAccelerationObservation linearAccelerationObservation;
    private HeadingObservation headingObservation;
    private AngularVelocityObservation angularVelocityObservation;
    private AngularAccelerationObservation angularAccelerationObservation;
    // State
    private readonly TimeSpan maxObservationAge = TimeSpan.FromSeconds(2D);

    /// <summary>
    /// Initializes a new instance of the <see cref="PredictedPositionCalculation"/> class.
    /// </summary>
    /// <param name="id">The unique identifier.</param>
    public PredictedPositionCalculation(Guid id)
    {
        Id = id;
        Config = new PredictedPositionConfig();
        // Starts as the shared no-flag state; the first DoUpdate replaces it.
        State = CalculationState.Invalid;
        timeReferences = new List<TimeReference>();
        DataSource = DataSourceFactory.Create(this);
        TextItem = null;
        ViewModelFactory = new PredictedPositionCalculationViewModelFactory(this);
        geographic2DObserver = new ObservationObserverEx<Geographic2DObservation>(OnGeographic2DObservation);
        headingObserver = new ObservationObserverEx<HeadingObservation>(OnHeadingObservation);
        linearVelocityObserver = new ObservationObserverEx<LinearVelocityObservation>(OnLinearVelocityObservation);
        linearAccelerationObserver = new ObservationObserverEx<LinearAccelerationObservation>(OnLinearAccelerationObservation);
        angularVelocityObserver = new ObservationObserverEx<AngularVelocityObservation>(OnAngularVelocityObservation);
        angularAccelerationObserver = new ObservationObserverEx<AngularAccelerationObservation>(OnAngularAccelerationObservation);
        // Created once here; AddTimeReference and RemoveTimeReference hang TimeReference data
        // sources under it.
        referenceTimesDataSource = DataSource.AddChild("ReferenceTimes", "Reference Times");
    }

    /// <summary>
    /// Writes the config's elements under the given name, then adds Version, Type and Id
    /// attributes; the factory reads Type and Id back to rebuild the calculation.
    /// </summary>
    public XElement ToXElement(XName name)
    {
        XElement element = Config.ToXElement(name);
        element.Add(new XAttribute("Version", 1.0),
                    new XAttribute("Type", CalculationType),
                    new XAttribute("Id", Id));

        return element;
    }

    /// <summary>
    /// Only loads Config; observers and time references are not wired until OnLoaded calls
    /// ApplyConfig.
    /// </summary>
    public void FromXElement(XElement element)
    {
        Config.FromXElement(element);
    }

    /// <summary>
    /// Loads the element into the existing Config object, then rewires observers and time
    /// references from it straight away.
    /// </summary>
    public void ApplyConfig(XElement element)
    {
        Config.FromXElement(element);
        ApplyConfig(Config);
    }

    /// <inheritdoc/>
    public Guid Id { get; }

    /// <inheritdoc/>
    public string Name { get => Config.Name; }

    /// <inheritdoc/>
    public string Description { get => string.Empty; }

    /// <inheritdoc/>
    public Color Color { get; set; }

    /// <inheritdoc/>
    public DataSource DataSource { get; }

    /// <inheritdoc/>
    public TextItem TextItem { get; }

    /// <inheritdoc/>
    public ICalculationViewModelFactory ViewModelFactory { get; private set; }

    public PredictedPositionConfig Config { get; private set; }

    /// <summary>
    /// Set to each tick's new state just before StateChanged is raised.
    /// </summary>
    public CalculationState State { get; private set; }

    /// <summary>
    /// Notifies the config changed.
    /// </summary>
    public event EventHandler ConfigChanged;

    public void NotifyConfigChanged()
    {
        ConfigChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler<CalculationStateEventArgs> StateChanged;

    /// <summary>
    /// State is assigned before handlers run, so a handler reading State sees the same object it
    /// was passed; any exception a handler throws is caught and discarded here.
    /// </summary>
    private void NotifyCalculationStateChanged(CalculationState state)
    {
        State = state;

        EventHandler<CalculationStateEventArgs> handler = StateChanged;
        if (handler == null)
        {
            return;
        }

        try
        {
            handler(this, state);
        }
        catch
        { }
    }

    /// <summary>
    /// Each observation callback only replaces the stored latest value; nothing is calculated until
    /// the next timer tick.
    /// </summary>
    private void OnGeographic2DObservation(object sender, Geographic2DObservation obs)
    {
        geographic2DObservation = obs;
    }

    private void OnLinearVelocityObservation(object sender, LinearVelocityObservation obs)
    {
        linearVelocityObservation = obs;
    }

    private void OnLinearAccelerationObservation(object sender, LinearAccelerationObservation obs)
    {
        linearAccelerationObservation = obs;
    }

    private void OnHeadingObservation(object sender, HeadingObservation obs)
    {
        headingObservation = obs;
    }

    private void OnAngularVelocityObservation(object sender, AngularVelocityObservation obs)
    {
        angularVelocityObservation = obs;
    }

    private void OnAngularAccelerationObservation(object sender, AngularAccelerationObservation obs)
    {
        angularAccelerationObservation = obs;
    }

    public void Load()
    {
    }

    /// <summary>
    /// Wires observers and time references from the current config before the timer is created, so
    /// the first tick already has data sources and TimeReferences to work with.
    /// </summary>
    public void OnLoaded()
    {
        ApplyConfig(Config);

        updateTimer = new NonDriftingTimer
        {
            Interval = TimeSpan.FromSeconds(1),
            Callback = OnTimerTick
        };
    }

    /// <summary>
    /// Disposes the timer, if OnLoaded created one, and then all six observers.
    /// </summary>
    public void Unload()
    {
        updateTimer?.Dispose();
        geographic2DObserver.Dispose();
        headingObserver.Dispose();
        linearVelocityObserver.Dispose();
        linearAccelerationObserver.Dispose();
        angularVelocityObserver.Dispose();
        angularAccelerationObserver.Dispose();
    }

    public void OnUnloaded()
    {
    }

    /// <summary>
    /// Applies the new config before storing it and raising ConfigChanged; time references are
    /// synced against the live list, not the previous Config.
    /// </summary>
    internal void UpdateConfig(PredictedPositionConfig config)
    {
        ApplyConfig(config);
        Config = config;
        NotifyConfigChanged();
    }

    /// <summary>
    /// Looks up each of the six data sources by its configured Guid and assigns whatever
    /// FindDataSource returns, then syncs time references.
    /// </summary>
    private void ApplyConfig(PredictedPositionConfig config)
    {
        geographic2DObserver.DataSource = RealTimeObservationService.FindDataSource<Geographic2DObservation>(config.Geographic2DDataSourceId);
        headingObserver.DataSource = RealTimeObservationService.FindDataSource<HeadingObservation>(config.HeadingDataSourceId);
        linearVelocityObserver.DataSource = RealTimeObservationService.FindDataSource<LinearVelocityObservation>(config.LinearVelocityDataSourceId);
        linearAccelerationObserver.DataSource = RealTimeObservationService.FindDataSource<LinearAccelerationObservation>(config.LinearAccelerationDataSourceId);
        angularVelocityObserver.DataSource = RealTimeObservationService.FindDataSource<AngularVelocityObservation>(config.AngularVelocityDataSourceId);
        angularAccelerationObserver.DataSource = RealTimeObservationService.FindDataSource<AngularAccelerationObservation>(config.AngularAccelerationDataSourceId);

        UpdateTimeReferences(config);
    }

    /// <summary>
    /// Full outer join by Id between live TimeReferences and configured ones: a config without a
    /// live match creates one, a live one without a config is removed, and a matched pair takes the
    /// new config. Example: live {A, B} with config {B, C} adds C, removes A and updates B. ToList
    /// materialises the join before the loop changes timeReferences.
    /// </summary>
    private void UpdateTimeReferences(PredictedPositionConfig config)
    {
        List<(TimeReference, TimeReferenceConfig)> items =
            timeReferences.FullOuterJoin(
                outer: config.TimeReferences,
                match: (i, o) => i.Id == o.Id)
            .ToList();
        foreach ((TimeReference input, TimeReferenceConfig output) in items)
        {
            if (input is null)
            {
                AddTimeReference(new TimeReference(output));
            } else if (output is null)
            {
                RemoveTimeReference(input);
            } else
            {
                input.ApplyConfig(output);
            }
        }
    }

    /// <summary>
    /// Ignores a reference already in the list; otherwise adds it under the list lock and attaches
    /// its data source under ReferenceTimes.
    /// </summary>
    private void AddTimeReference(TimeReference value)
    {
        if (timeReferences.Contains(value))
        {
            return;
        }

        lock (timeReferences)
        {
            timeReferences.Add(value);
        }

        referenceTimesDataSource.AddChild(value.DataSource);
    }

    /// <summary>
    /// Mirror of AddTimeReference: ignores a reference that is not in the list, removes it under
    /// the lock, then detaches its data source.
    /// </summary>
    private void RemoveTimeReference(TimeReference value)
    {
        if (!timeReferences.Contains(value))
        {
            return;
        }

        lock (timeReferences)
        {
            timeReferences.Remove(value);
        }

        referenceTimesDataSource.RemoveChild(value.DataSource);
    }

    private void OnTimerTick(object state)
    {
        DoUpdate();
    }

    /// <summary>
    /// A fresh CalculationState each tick means flags never carry over from an earlier tick. Any
    /// exception abandons the tick before StateChanged, so State keeps the previous tick's value.
    /// </summary>
    private void DoUpdate()
    {
        try
        {
            CalculationState calculationState = new();
            UpdatePositions(calculationState);
            UpdateHeadings(calculationState);
            NotifyCalculationStateChanged(calculationState);
        }
        catch(Exception)
        {
        }
    }

    private void UpdatePositions(CalculationState calculationState)
    {
        // Read each field once so the checks and the calculation below use the same observation.
        Geographic2DObservation geog2D = geographic2DObservation;
        LinearVelocityObservation linearVelocity = linearVelocityObservation;
        LinearAccelerationObservation linearAcceleration = linearAccelerationObservation;

        if (geog2D is not null
         && geog2D.Geographic2D.IsValid
         && geog2D.Age < maxObservationAge)
        {
            // Update calculation state.
            calculationState.CalculationStateFlags |= CalculationStateFlags.Geographic2DValid;
            calculationState.Geographic2DObservation = geog2D;
        }

        // Both velocity components must be valid for velocity to count.
        if (linearVelocity is not null
         && linearVelocity.XVelocity.IsValid
         && linearVelocity.YVelocity.IsValid
         && linearVelocity.Age < maxObservationAge)
        {
            // Update calculation state.
            calculationState.CalculationStateFlags |= CalculationStateFlags.LinearVelocityValid;
            calculationState.LinearVelocityObservation = linearVelocity;
        }

        // Acceleration is optional: without it the prediction below falls back to constant
        // velocity.
        if (linearAcceleration is not null
         && linearAcceleration.XAcceleration.IsValid
         && linearAcceleration.YAcceleration.IsValid
         && linearAcceleration.Age < maxObservationAge)
        {
            // Update calculation state.
            calculationState.CalculationStateFlags |= CalculationStateFlags.LinearAccelerationValid;
            calculationState.LinearAccelerationObservation = linearAcceleration;
        }

        // HasFlag with two OR-ed flags is true only when both are set, so without a fresh position
        // and a fresh velocity nothing is published, though the state still records which inputs
        // were valid.
        if (calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.Geographic2DValid
                                                         | CalculationStateFlags.LinearVelocityValid))
        {
            // A local Cartesian frame whose origin is the current position at zero height
            // (Angle.Empty as its angle argument), so offsets in metres can be turned back into
            // geographic coordinates.
            LocalCartesian projection = new(new Geographic3D(calculationState.Geographic2DObservation.Geographic2D, Length.Empty), Angle.Empty, Geodesy.Instance.Working.Ellipsoid);

            foreach (TimeReference timeReference in timeReferences)
            {
                double delta_X;
                double delta_Y;

                // Calculate displacement relative to START location (in meters).
                delta_X = (calculationState.LinearVelocityObservation.XVelocity.MetresPerSecond * timeReference.Time.TotalSeconds);
                delta_Y = (calculationState.LinearVelocityObservation.YVelocity.MetresPerSecond * timeReference.Time.TotalSeconds);
                if (calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.LinearAccelerationValid))
                {
                    delta_X += (0.5 * calculationState.LinearAccelerationObservation.XAcceleration.MetresPerSecond2) * (timeReference.Time.TotalSeconds * timeReference.Time.TotalSeconds);
                    delta_Y += (0.5 * calculationState.LinearAccelerationObservation.YAcceleration.MetresPerSecond2) * (timeReference.Time.TotalSeconds * timeReference.Time.TotalSeconds);
                }

                // The published fix keeps the source fix's SystemTime and sigmas; only the
                // coordinates are predicted, and the look-ahead shows only in which TimeReference
                // receives it.
                Geographic3D position = projection.Reverse(new Engineering3D(Length.FromMetres(delta_X), Length.FromMetres(delta_Y), Length.Empty));

                // Publish the position observation
                timeReference.Publish(new Geographic2DObservation(calculationState.Geographic2DObservation.SystemTime, new Geographic2D(position), calculationState.Geographic2DObservation.SigmaLatitude, calculationState.Geographic2DObservation.SigmaLongitude));
            }
        }
    }

    /// <summary>
    /// Heading counterpart of UpdatePositions, with the same presence, validity and age checks.
    /// </summary>
    private void UpdateHeadings(CalculationState calculationState)
    {
        HeadingObservation heading = headingObservation;
        AngularVelocityObservation angularVelocity = angularVelocityObservation;
        AngularAccelerationObservation angularAcceleration = angularAccelerationObservation;

        if (heading is not null
         && heading.Heading.IsValid
         && heading.Age < maxObservationAge)
        {
            // Update calculation state.
            calculationState.CalculationStateFlags |= CalculationStateFlags.HeadingValid;
            calculationState.HeadingObservation = heading;
        }

        if (angularVelocity is not null
         && angularVelocity.HeadingVelocity.IsValid
         && angularVelocity.Age < maxObservationAge)
        {
            // Update calculation state.
            calculationState.CalculationStateFlags |= CalculationStateFlags.AngularVelocityValid;
            calculationState.AngularVelocityObservation = angularVelocity;
        }

        if (angularAcceleration is not null
         && angularAcceleration.HeadingAcceleration.IsValid
         && angularAcceleration.Age < maxObservationAge)
        {
            // Update calculation state.
            calculationState.CalculationStateFlags |= CalculationStateFlags.AngularAccelerationValid;
            calculationState.AngularAccelerationObservation = angularAcceleration;
        }

        // A fresh heading and a fresh angular velocity are both required; angular acceleration
        // only refines the result.
        if (calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.HeadingValid
                                                         | CalculationStateFlags.AngularVelocityValid))
        {
            foreach (TimeReference timeReference in timeReferences)
            {
                double delta_Heading;

                // Calculate heading change relative to the current heading (in degrees).
                delta_Heading = (calculationState.AngularVelocityObservation.HeadingVelocity.DegreesPerSecond * timeReference.Time.TotalSeconds);
                if (calculationState.CalculationStateFlags.HasFlag(CalculationStateFlags.AngularAccelerationValid))
                {
                    delta_Heading += (0.5 * calculationState.AngularAccelerationObservation.HeadingAcceleration.DegreesPerSecond2) * (timeReference.Time.TotalSeconds * timeReference.Time.TotalSeconds);
                }

                // The change is added to the current heading and NormalizePositive folds the sum
                // back into its positive range, e.g. 300° + 126° = 426° before folding; the
                // published observation keeps the source SystemTime and SigmaHeading.
                Angle newHeading = (calculationState.HeadingObservation.Heading + Angle.FromDegrees(delta_Heading)).NormalizePositive();

                // Publish the heading observation
                timeReference.Publish(new HeadingObservation(calculationState.HeadingObservation.SystemTime, new Angle(newHeading), calculationState.HeadingObservation.SigmaHeading));
            }
        }
    }
}
