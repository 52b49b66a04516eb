/*
 * Computes heave and motion at user-defined remote points on a platform from sensor observations,
 * and saves and restores its configuration as XML. Each selected input source feeds a handler that
 * stores the latest observation in a field and calls TrySolveRemoteHeave or TrySolveGeneralMotion.
 * Those start a background Task only when the required inputs are present and no solve of that
 * kind is already running, using an int flag set by Interlocked and cleared in a continuation. The
 * solves consume the stored samples, publish intermediate results to children of
 * "InternalResults", and publish per-target results through each RemoteTarget. Pitch and roll pass
 * through a pair of filters whose output is treated as bias and subtracted before the heave
 * rotation. OnLoaded attaches observers and targets, and Unload detaches them again.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Calculations.Models;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Filters;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.RemoteMotion.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.RemoteMotion.Models
{
	#region MotionCalculation

	/// <summary>
	/// MotionCalculation defines the <c>class</c> responsible for
	/// a user defined <c>remote motion calculation</c>.
	/// </summary>
	internal class MotionCalculation : ICalculation
	{
		/// <summary>
		/// Written as the Type attribute by ToXElement, so saved XML records which calculation
		/// class produced it.
		/// </summary>
		internal static readonly String CalculationType = "MotionCalculation";

		/// <summary>
		/// Static, so it is shared by every instance: a selectable angular acceleration entry
		/// identified by a fixed name and Guid.
		/// </summary>
		public static DataSource<AngularAccelerationObservation> AngularAccelerationFromVelocityDataSource = DataSource<AngularAccelerationObservation>.Create(new UniqueName("Calculate from angular velocity", new Guid("{FA2D2BE2-31BB-4439-8568-0C0630545B21}")));

		#region Private fields initialized in constructors

		/// <summary>
		/// Each observer pairs a selected source with its handler. The heave, pitch/roll and
		/// heading observers stay null until the XML constructor or an Update call sets them, so
		/// every use checks for null.
		/// </summary>
		ObservationObserver<HeaveObservation> heaveObserver;
		ObservationObserver<PitchRollObservation> pitchRollObserver;
		ObservationObserver<LinearVelocityObservation> linearVelocityObserver;
		ObservationObserver<LinearAccelerationObservation> linearAccelerationObserver;
		ObservationObserver<AngularVelocityObservation> angularVelocityObserver;
		ObservationObserver<AngularAccelerationObservation> angularAccelerationObserver;
		ObservationObserver<HeadingObservation> headingObserver;

		/// <summary>
		/// Parent of the four intermediate result sources below; Unload removes it after detaching
		/// them.
		/// </summary>
		DataSource internalResultsDataSource;
		DataSource<PitchRollObservation> unbiasedPitchRollDataSource;
		DataSource<PitchRollObservation> pitchRollBiasDataSource;
		DataSource<LinearVelocityObservation> linearVelocityOriginDataSource;
		DataSource<LinearAccelerationObservation> linearAccelerationOriginDataSource;
		/// <summary>
		/// The "Targets" node under DataSource. AddTargetsParent creates it lazily, and
		/// RemoveTargetsParent removes it and resets it to null.
		/// </summary>
		DataSource targetsParent;

		#endregion

		#region Private fields initialized inline

		/// <summary>
		/// Bias angles recomputed on every pitch/roll observation and subtracted in
		/// SolveRemoteHeave. They are Invalid until the first observation and Empty while filtering
		/// is off.
		/// </summary>
		Angle pitchBias;
		Angle rollBias;
		/// <summary>
		/// Used only for the default SMA filters; UpdateFilter takes its period from the filter it
		/// is given and leaves this value unchanged.
		/// </summary>
		Int32 filterLength;
		/// <summary>
		/// Pitch and roll each get their own instance, of the same type and period, so their
		/// running states never mix.
		/// </summary>
		IFilterStrategy pitchFilter;
		IFilterStrategy rollFilter;

		/// <summary>
		/// Handlers write these latest-value fields. The solves take the motion and heave samples
		/// with Interlocked.Exchange against null, so each sample is consumed once; pitch/roll and
		/// heading are only read and stay in place.
		/// </summary>
		HeadingObservation lastHeadingObservation;

		LinearVelocityObservation lastLinearVelocityObservation;
		LinearAccelerationObservation lastLinearAccelerationObservation;
		AngularVelocityObservation lastAngularVelocityObservation;
		AngularAccelerationObservation lastAngularAccelerationObservation;

		HeaveObservation lastHeaveObservation;
		PitchRollObservation lastPitchRollObservation;

		Object syncLock;
		/// <summary>
		/// AddRemoteTarget and RemoveRemoteTarget lock on this list itself while changing it.
		/// </summary>
		List<RemoteTarget> remoteTargets;

		#endregion

		#region Constructors
		/// <summary>
		/// Sets defaults: "None" placeholder sources for the four motion inputs, invalid biases,
		/// filtering on, and SMA filters of length 100. The heave, pitch/roll and heading observers
		/// are left null here.
		/// </summary>
		public MotionCalculation(Guid id)
		{
			this.Id = id;

			this.remoteTargets = new List<RemoteTarget>();

			// Root data source for this calculation; the internal results node and, later, the
			// Targets node hang beneath it.
			this.DataSource = DataSourceFactory.Create(this);

			this.internalResultsDataSource = this.DataSource.AddChild("InternalResults", "Internal Results", null);
			this.unbiasedPitchRollDataSource = this.internalResultsDataSource.AddChild<PitchRollObservation>("UnbiasedPitchRollPitchRoll", "Unbiased Pitch/Roll", null);
			this.pitchRollBiasDataSource = this.internalResultsDataSource.AddChild<PitchRollObservation>("PitchRollBias", "Pitch/Roll Bias", null);
			this.linearVelocityOriginDataSource = this.internalResultsDataSource.AddChild<LinearVelocityObservation>("LinearVelocityOrigin", "Linear Velocity at Origin", null);
			this.linearAccelerationOriginDataSource = this.internalResultsDataSource.AddChild<LinearAccelerationObservation>("LinearAccelerationOrigin", "Linear Acceleration at Origin", null);

			this.targetsParent = null;

			this.ViewModelFactory = new MotionCalculationViewModelFactory(this);
			this.HeaveSensorConfiguration = new SensorConfiguration();
			this.ImuSensorConfiguration = new SensorConfiguration();

			this.syncLock = new Object();

			// Assigning through the private setters creates observers wired to the OnX handlers.
			// IsUsingLinearVelocity treats None as "no velocity source", which makes velocity
			// zero.
			this.LinearVelocityDataSource = DataSource<LinearVelocityObservation>.None;
			this.LinearAccelerationDataSource = DataSource<LinearAccelerationObservation>.None;
			this.AngularVelocityDataSource = DataSource<AngularVelocityObservation>.None;
			this.AngularAccelerationDataSource = DataSource<AngularAccelerationObservation>.None;

			this.pitchBias = Angle.Invalid;
			this.rollBias = Angle.Invalid;

			// default to true as this is what we saw historically
			this.IsPitchRollFilterEnabled = true;

			// initialize with sma filter
			this.filterLength = 100;
			this.pitchFilter = new SMAFilterStrategy(this.filterLength);
			this.rollFilter = new SMAFilterStrategy(this.filterLength);
		}

		/// <summary>
		/// Chains to the Guid constructor and then overrides its defaults from XML. A missing Name
		/// or Description becomes "--", and a missing IsPitchRollFilterEnabled becomes true.
		/// </summary>
		internal MotionCalculation(XElement element) : this((Guid)element.Attribute("Id"))
		{
			this.Name = (String)element.Element("Name") ?? "--";
			this.Description = (String)element.Element("Description") ?? "--";

			// Each observer is rebuilt from its named child element and wired to the matching
			// handler, replacing any observer the chained constructor created.
			this.headingObserver = ObservationObserver<HeadingObservation>.Create(element.Element("HeadingDataSource"), this.OnHeadingObservation);

			this.pitchRollObserver = ObservationObserver<PitchRollObservation>.Create(element.Element("PitchRollDataSource"), this.OnPitchRollObservation);
			this.heaveObserver = ObservationObserver<HeaveObservation>.Create(element.Element("HeaveDataSource"), this.OnHeaveObservation);

			this.linearVelocityObserver = ObservationObserver<LinearVelocityObservation>.Create(element.Element("LinearVelocityDataSource"), this.OnLinearVelocityObservation);
			this.linearAccelerationObserver = ObservationObserver<LinearAccelerationObservation>.Create(element.Element("LinearAccelerationDataSource"), this.OnLinearAccelerationObservation);
			this.angularVelocityObserver = ObservationObserver<AngularVelocityObservation>.Create(element.Element("AngularVelocityDataSource"), this.OnAngularVelocityObservation);
			this.angularAccelerationObserver = ObservationObserver<AngularAccelerationObservation>.Create(element.Element("AngularAccelerationDataSource"), this.OnAngularAccelerationObservation);

			this.HeaveSensorConfiguration.FromXElement(element.Element("HeaveSensorConfiguration"));
			this.ImuSensorConfiguration.FromXElement(element.Element("ImuSensorConfiguration"));

			this.IsPitchRollFilterEnabled = (Boolean?)element.Element("IsPitchRollFilterEnabled") ?? true;

			// If the filter cannot be built, or UpdateFilter rejects its type with
			// ArgumentException, the exception is swallowed and the default SMA(100) pair stays.
			// ConfigChanged raised from here reaches no handler, because none can be attached
			// while the constructor runs.
			try
			{
				var filter = FilterStrategyFactory.Create(element.Element("PitchRollBiasFilter"));
				this.UpdateFilter(filter);
			}
			catch (Exception) { }

			var remoteTargetsElement = element.Element("RemoteTargets");
			if (remoteTargetsElement != null)
			{
				// A target that fails to parse is skipped so the others still load. Targets are
				// only listed here; their data sources are attached in OnLoaded.
				foreach (var remoteTargetElement in remoteTargetsElement.Elements("RemoteTarget"))
				{
					try
					{
						this.remoteTargets.Add(RemoteTargetFactory.Create(remoteTargetElement));
					}
					catch { }
				}
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Mirrors the XML constructor, using the same element names. Null observers are left out,
		/// and the filter is written from the pitch filter alone because both axes share its type
		/// and period. RemoteTargets is written only when the list is not empty, and the reader
		/// accepts its absence.
		/// </summary>
		public XElement ToXElement(XName name)
		{
			var element = new XElement(name,
				new XAttribute("Id", this.Id),
				new XAttribute("Type", CalculationType),
				new XElement("Name", this.Name),
				new XElement("Description", this.Description),
				this.HeaveSensorConfiguration.ToXElement("HeaveSensorConfiguration"),
				this.ImuSensorConfiguration.ToXElement("ImuSensorConfiguration"));

			if (this.headingObserver != null)
				element.Add(this.headingObserver.ToXElement("HeadingDataSource"));

			if (this.pitchRollObserver != null)
				element.Add(this.pitchRollObserver.ToXElement("PitchRollDataSource"));

			if (this.heaveObserver != null)
				element.Add(this.heaveObserver.ToXElement("HeaveDataSource"));

			if (this.linearVelocityObserver != null)
				element.Add(this.linearVelocityObserver.ToXElement("LinearVelocityDataSource"));

			if (this.linearAccelerationObserver != null)
				element.Add(this.linearAccelerationObserver.ToXElement("LinearAccelerationDataSource"));

			if (this.angularVelocityObserver != null)
				element.Add(this.angularVelocityObserver.ToXElement("AngularVelocityDataSource"));

			if (this.angularAccelerationObserver != null)
				element.Add(this.angularAccelerationObserver.ToXElement("AngularAccelerationDataSource"));

			element.Add(new XElement("IsPitchRollFilterEnabled", this.IsPitchRollFilterEnabled));
			element.Add(this.GetFilterStrategy().ToXElement("PitchRollBiasFilter"));

			if (this.remoteTargets.Any())
			{
				var remoteTargetsElement = new XElement("RemoteTargets");
				foreach (var remoteTarget in this.remoteTargets)
				{
					remoteTargetsElement.Add(remoteTarget.ToXElement("RemoteTarget"));
				}
				element.Add(remoteTargetsElement);
			}

			return element;
		}

		public void ApplyConfig(XElement element)
		{
			Trace.WriteLine("Implement ApplyConfig for Motion Calculation");
		}

		#endregion

		#region Public Properties

		public Guid Id { get; private set; }

		public String Name { get; set; }

		public String Description { get; set; }

		public DataSource DataSource { get; private set; }

		public TextItem TextItem { get; private set; }

		public Color Color { get; set; }

		public ICalculationViewModelFactory ViewModelFactory { get; private set; }

		/// <summary>
		/// Each source property returns null while its observer is null. Its setter passes the
		/// field by ref to ObservationObserver.Update, which can replace the observer and wire it
		/// to the matching handler.
		/// </summary>
		public DataSource<HeaveObservation> HeaveDataSource
		{
			get
			{
				if (this.heaveObserver == null)
					return null;

				return this.heaveObserver.DataSource;
			}
			private set
			{
				ObservationObserver.Update(ref this.heaveObserver, value, this.OnHeaveObservation);
			}
		}

		public DataSource<PitchRollObservation> PitchRollDataSource
		{
			get
			{
				if (this.pitchRollObserver == null)
					return null;

				return this.pitchRollObserver.DataSource;
			}
			private set
			{
				ObservationObserver.Update(ref this.pitchRollObserver, value, this.OnPitchRollObservation);
			}
		}

		public DataSource<LinearVelocityObservation> LinearVelocityDataSource
		{
			get
			{
				if (this.linearVelocityObserver == null)
					return null;

				return this.linearVelocityObserver.DataSource;
			}
			private set
			{
				ObservationObserver.Update(ref this.linearVelocityObserver, value, this.OnLinearVelocityObservation);
			}
		}

		public DataSource<LinearAccelerationObservation> LinearAccelerationDataSource
		{
			get
			{
				if (this.linearAccelerationObserver == null)
					return null;

				return this.linearAccelerationObserver.DataSource;
			}
			private set
			{
				ObservationObserver.Update(ref this.linearAccelerationObserver, value, this.OnLinearAccelerationObservation);
			}
		}

		public DataSource<AngularVelocityObservation> AngularVelocityDataSource
		{
			get
			{
				if (this.angularVelocityObserver == null)
					return null;

				return this.angularVelocityObserver.DataSource;
			}
			private set
			{
				ObservationObserver.Update(ref this.angularVelocityObserver, value, this.OnAngularVelocityObservation);
			}
		}

		public DataSource<AngularAccelerationObservation> AngularAccelerationDataSource
		{
			get
			{
				if (this.angularAccelerationObserver == null)
					return null;

				return this.angularAccelerationObserver.DataSource;
			}
			private set
			{
				ObservationObserver.Update(ref this.angularAccelerationObserver, value, this.OnAngularAccelerationObservation);
			}
		}

		public DataSource<HeadingObservation> HeadingDataSource
		{
			get
			{
				if (this.headingObserver == null)
					return null;

				return this.headingObserver.DataSource;
			}

			private set
			{
				ObservationObserver.Update(ref this.headingObserver, value, this.OnHeadingObservation);
			}
		}

		public SensorConfiguration HeaveSensorConfiguration { get; private set; }

		public SensorConfiguration ImuSensorConfiguration { get; private set; }

		/// <summary>
		/// Returns the live list, not a copy. Items added through it skip the Load call and
		/// data-source attachment done by AddRemoteTarget.
		/// </summary>
		public IList<RemoteTarget> RemoteTargets
		{
			get
			{
				return this.remoteTargets;
			}
		}

		/// <summary>
		/// A target already in the list (by Contains) is ignored. The target is loaded before it is
		/// listed, and the Targets parent is created before the target's data source is attached
		/// under it.
		/// </summary>
		public void AddRemoteTarget(RemoteTarget value)
		{
			if (this.remoteTargets.Contains(value))
				return;

			value.Load();

			lock (this.remoteTargets)
			{
				this.remoteTargets.Add(value);
			}

			// lazily create the targets parent
			this.AddTargetsParent();
			this.targetsParent.AddChild(value.DataSource);
		}

		/// <summary>
		/// Undoes AddRemoteTarget in reverse order. When the last target goes, the Targets node is
		/// removed too, so a calculation with no targets has no Targets node.
		/// </summary>
		public void RemoveRemoteTarget(RemoteTarget value)
		{
			if (!this.remoteTargets.Contains(value))
				return;

			lock (this.remoteTargets)
			{
				this.remoteTargets.Remove(value);
			}

			this.targetsParent.RemoveChild(value.DataSource);
			value.Unload();

			// delete targets parent if there are no children left
			if (!this.remoteTargets.Any())
				this.RemoveTargetsParent();
		}

		public Boolean IsPitchRollFilterEnabled { get; private set; }

		public event EventHandler ConfigChanged;

		/// <summary>
		/// Copying to a local keeps an unsubscribe between the check and the call from causing a
		/// null call. Handler exceptions are swallowed so UpdateFilter still completes.
		/// </summary>
		public void NotifyConfigChanged()
		{
			var handler = this.ConfigChanged;
			if (handler != null)
			{
				try { handler(this, EventArgs.Empty); }
				catch { }
			}
		}

		#endregion

		#region Private methods

		private void OnHeaveObservation(Object sender, HeaveObservation observation)
		{
			this.lastHeaveObservation = observation;
			this.TrySolveRemoteHeave();
		}

		/// <summary>
		/// The bias is updated before the solve is attempted, so the next heave solve subtracts a
		/// bias that includes this sample.
		/// </summary>
		private void OnPitchRollObservation(Object sender, PitchRollObservation observation)
		{
			this.lastPitchRollObservation = observation;
			this.UpdatePitchRollBias(this.lastPitchRollObservation);
			this.TrySolveRemoteHeave();
		}

		/// <summary>
		/// All four motion handlers go through TrySolveGeneralMotion, so whichever input arrives
		/// last completes the set and starts the solve.
		/// </summary>
		private void OnLinearVelocityObservation(Object sender, LinearVelocityObservation observation)
		{
			this.lastLinearVelocityObservation = observation;
			this.TrySolveGeneralMotion();
		}

		private void OnLinearAccelerationObservation(Object sender, LinearAccelerationObservation observation)
		{
			this.lastLinearAccelerationObservation = observation;
			this.TrySolveGeneralMotion();
		}

		private void OnAngularVelocityObservation(Object sender, AngularVelocityObservation observation)
		{
			this.lastAngularVelocityObservation = observation;
			this.TrySolveGeneralMotion();
		}

		private void OnAngularAccelerationObservation(Object sender, AngularAccelerationObservation observation)
		{
			this.lastAngularAccelerationObservation = observation;
			this.TrySolveGeneralMotion();
		}

		/// <summary>
		/// True only for a real velocity source. A null observer, a null source or the None
		/// placeholder all mean velocity is taken as zero.
		/// </summary>
		private Boolean IsUsingLinearVelocity()
		{
			return this.linearVelocityObserver != null &&
				this.linearVelocityObserver.DataSource != null &&
				this.linearVelocityObserver.DataSource != DataSource<LinearVelocityObservation>.None;
		}

		/// <summary>
		/// 0 means idle and 1 means a general-motion solve is running. CompareExchange claims it,
		/// and the continuation resets it whether the task completed or faulted.
		/// </summary>
		private Int32 remoteAccelerationUpdateInProgress = 0;

		/// <summary>
		/// Samples that arrive during a running solve are not queued; they overwrite the last-value
		/// fields, so the next solve uses the newest. Example: acceleration, angular velocity and
		/// angular acceleration are present, a velocity source is selected, but no velocity sample
		/// has arrived yet, so nothing starts.
		/// </summary>
		private void TrySolveGeneralMotion()
		{
			// do we have observations...
			if (this.lastLinearAccelerationObservation != null &&
				this.lastAngularVelocityObservation != null &&
				this.lastAngularAccelerationObservation != null &&
				// ...and are we using a velocity source and do we have one
				(!this.IsUsingLinearVelocity() || this.lastLinearVelocityObservation != null))
			{
				// see if we're already calculating; if so just ignore this observation
				if (Interlocked.CompareExchange(ref this.remoteAccelerationUpdateInProgress, 1, 0) == 0)
				{
					// if not kick off the calculating in a background task
					Task.Run(() => this.SolveGeneralMotion()).ContinueWith(_ => Interlocked.Exchange(ref this.remoteAccelerationUpdateInProgress, 0));
				}
			}
		}
		/// <summary>
		/// 0 means idle and 1 means a heave solve is running; it works like the general-motion
		/// flag.
		/// </summary>
		private Int32 remoteHeaveCalcInProgress = 0;

		/// <summary>
		/// CompareExchange is evaluated last, so the flag is claimed only after both heave and
		/// pitch/roll are present.
		/// </summary>
		private void TrySolveRemoteHeave()
		{
			// do we have observations...
			if (this.lastHeaveObservation != null &&
				this.lastPitchRollObservation != null &&
				// ...and are we not already calculating?
				Interlocked.CompareExchange(ref this.remoteHeaveCalcInProgress, 1, 0) == 0)
			{
				// kick off the calculating in a background task
				Task.Run(() => this.SolveRemoteHeave()).ContinueWith(_ => Interlocked.Exchange(ref this.remoteHeaveCalcInProgress, 0));
			}
		}

		private void OnHeadingObservation(Object sender, HeadingObservation observation)
		{
			this.lastHeadingObservation = observation;
		}

		/// <summary>
		/// The filters receive decimal degrees and their output becomes the bias. With filtering
		/// off the bias is Angle.Empty, so SolveRemoteHeave uses pitch and roll unchanged. The
		/// published bias carries the pitch/roll timestamp.
		/// </summary>
		private void UpdatePitchRollBias(PitchRollObservation obs)
		{
			this.pitchBias = this.IsPitchRollFilterEnabled ?
				Angle.FromDegrees(this.pitchFilter.Filter(obs.Pitch.DecimalDegrees))
				: Angle.Empty;

			this.rollBias = this.IsPitchRollFilterEnabled ?
				Angle.FromDegrees(this.rollFilter.Filter(obs.Roll.DecimalDegrees))
				: Angle.Empty;

			this.pitchRollBiasDataSource.Publish(
				new PitchRollObservation(this.lastPitchRollObservation.SystemTime, this.pitchBias, this.rollBias));
		}

		private void SolveRemoteHeave()
		{
			// Takes the heave sample and clears it, but reads pitch/roll without clearing it, so
			// one pitch/roll sample can pair with several heaves. The 2 s check is signed: heave
			// at 10.0 s with pitch/roll at 7.5 s gives 2.5 s and is dropped, while heave at 7.5 s
			// with pitch/roll at 10.0 s gives −2.5 s and is kept.
			try
			{
				// get the last heave/pitch/roll observation
				var heaveObs = Interlocked.Exchange(ref this.lastHeaveObservation, null);

				// ignore the sample if the observation pair is more than 2 seconds apart
				if (heaveObs.SystemTime - this.lastPitchRollObservation.SystemTime > TimeSpan.FromSeconds(2))
					return;

				// remove angular bias from PitchRoll bias and publish
				var adjustedPitch = this.lastPitchRollObservation.Pitch - this.pitchBias;
				var adjustedRoll = this.lastPitchRollObservation.Roll - this.rollBias;

				// Published before the target check, so unbiased pitch/roll still appears when
				// there are no targets.
				this.unbiasedPitchRollDataSource.Publish(
					new PitchRollObservation(this.lastPitchRollObservation.SystemTime, adjustedPitch, adjustedRoll));

				// the heave sensor position defines the pivot about which we'll rotate the remote targets
				var pivot = this.HeaveSensorConfiguration.SensorPosition ?? Engineering3D.Zero;

				// the effect of current pitch/roll is calculated using a 3D rotation matrix
				// assume that yaw would just rotation around the pivot point and wouldn't have any effect on heave
				var rotation = new ElleVo.Common.Rotations.Rotation3D(Angle.FromDegrees(0), adjustedPitch, adjustedRoll);

				// With no targets, nothing more is done after the unbiased publish.
				if (!this.remoteTargets.Any())
					return;

				// For each target, the lever arm relative to the pivot is rotated by pitch and
				// roll (yaw zero), and the change in Z is added to the measured heave. The pivot
				// is the heave sensor position, or Engineering3D.Zero when none is set. Example:
				// if rotation leaves Z unchanged, dHeave equals the measured heave.
				foreach (var target in this.remoteTargets)
				{
					// compute the position difference between the target and the pivot
					var pivotDifference = target.LeverArm - pivot;

					// rotate the pivot vector to find the amount of heave
					var dHeave = (rotation.TranslateEngineering3D(pivotDifference)).Z - pivotDifference.Z + heaveObs.Heave;

					// publish to this target's data source
					target.Publish(new HeaveObservation(heaveObs.SystemTime, dHeave));
				}
			}
			catch { }
		}

		private void SolveGeneralMotion()
		{
			// All four motion fields are taken and cleared, so each later solve needs a fresh
			// sample of each input.
			try
			{
				// get the last lever-arm/linaer-acceleration/angular-rates/angular-acceleration observation
				var lvObs = Interlocked.Exchange(ref this.lastLinearVelocityObservation, null);
				var laObs = Interlocked.Exchange(ref this.lastLinearAccelerationObservation, null);
				var avObs = Interlocked.Exchange(ref this.lastAngularVelocityObservation, null);
				var aaObs = Interlocked.Exchange(ref this.lastAngularAccelerationObservation, null);

				// The return comes after the exchanges, so with no targets the samples are still
				// consumed and nothing is published, not even the origin results.
				if (!this.remoteTargets.Any())
					return;

				// use the min timestamp of the 3 observations
				var timestamp = laObs.SystemTime;
				// The earliest of the three timestamps is used; the velocity sample's time is
				// ignored. Example: acceleration 5.00 s, angular velocity 5.02 s, angular
				// acceleration 4.98 s gives 4.98 s.
				if (avObs.SystemTime < timestamp)
					timestamp = avObs.SystemTime;
				if (aaObs.SystemTime < timestamp)
					timestamp = aaObs.SystemTime;

				// the origin velocity is zero if the velocity source wasn't selected
				var originLv = this.IsUsingLinearVelocity() ? lvObs.LinearVelocity3D : LinearVelocity3D.Zero;
				var originLa = laObs.LinearAcceleration3D;

				// IMU can measure angular velocity and angular acceleration
				var angularVelocity = avObs.AngularVelocity3DRHS;
				var angularAcceleration = aaObs.AngularAcceleration3DRHS;

				LinearVelocity3D linearVelocity;
				LinearAcceleration3D linearAcceleration;

				// default is to assume IMU is at the origin, which means the velocity and acceleration at the origin are the same as is at the IMU
				var lvAtOrigin = originLv;
				var laAtOrigin = originLa;

				// we can refine this computation of IMU velocity and acceleration at the origin if we know where the IMU is located
				if (!this.ImuSensorConfiguration.SensorPosition.IsEmpty && this.ImuSensorConfiguration.SensorPosition.IsValid)
				{
					// Solving from zero origin motion gives the velocity and acceleration that
					// rotation alone causes at the IMU position. Subtracting these from the IMU
					// values moves them back to the origin. This step is skipped when the IMU
					// position is empty or invalid.
					RigidBody.SolveGeneralMotion(LinearVelocity3D.Zero, LinearAcceleration3D.Zero, this.ImuSensorConfiguration.SensorPosition, angularVelocity, angularAcceleration, out linearVelocity, out linearAcceleration);
					lvAtOrigin = originLv - linearVelocity;
					laAtOrigin = originLa - linearAcceleration;
				}

				// Origin results go out in the Platform frame with the shared timestamp.
				this.linearVelocityOriginDataSource.Publish(new LinearVelocityObservation(timestamp, ReferenceFrame.Platform, lvAtOrigin.X, lvAtOrigin.Y, lvAtOrigin.Z));
				this.linearAccelerationOriginDataSource.Publish(new LinearAccelerationObservation(timestamp, ReferenceFrame.Platform, laAtOrigin.X, laAtOrigin.Y, laAtOrigin.Z));

				// foreach target
				//     Convert IMU output to velocity and acceleration at target
				//     Publish velocity at target to target's data source
				//     Compute root-mean-square of "body" velocity z and publish it with its sample period and count
				//     Publish acceleration at target to target's data source
				//     Compute velocity at world coordinates from "body" velocity and euler angles
				//     Publish world coordinate velocity to target's data source
				//     Compute acceleration at world coordinates from "body" acceleration and euler angles
				//     Publish world coordinate acceleration to target's data source
				foreach (var target in this.remoteTargets)
				{
					// The same solver carries origin motion out to each target's lever arm. The
					// RMS period and count are read after UpdateBodyLinearZVelocityRms, so they
					// include this sample.
					RigidBody.SolveGeneralMotion(lvAtOrigin, laAtOrigin, target.LeverArm, angularVelocity, angularAcceleration, out linearVelocity, out linearAcceleration);
					target.PublishBody(new LinearVelocityObservation(timestamp, ReferenceFrame.Platform, linearVelocity.X, linearVelocity.Y, linearVelocity.Z));
					target.PublishBody(new SpeedObservation(timestamp, target.UpdateBodyLinearZVelocityRms(timestamp, linearVelocity.Z)));
					target.PublishBodyRmsPeriod(new TimeSpanObservation(timestamp, target.BodyLinearZVelocityCurrentSamplePeriod));
					target.PublishBodyRmsCount(new IntegerObservation(timestamp, target.BodyLinearZVelocityCurrentSampleCount));
					target.PublishBody(new LinearAccelerationObservation(timestamp, ReferenceFrame.Platform, linearAcceleration.X, linearAcceleration.Y, linearAcceleration.Z));

					// Read without clearing. World-frame outputs are published only when
					// pitch/roll is under 2 s and heading under 5 s old relative to the timestamp;
					// otherwise only body-frame values go out. Example: timestamp 10.0 s,
					// pitch/roll 8.5 s and heading 4.0 s (6 s old) gives no world output. The
					// checks are signed, so newer samples always pass.
					var currentPitchRoll = this.lastPitchRollObservation;
					var currentHeading = this.lastHeadingObservation;
					if (currentPitchRoll != null && timestamp - currentPitchRoll.SystemTime < TimeSpan.FromSeconds(2) && 
						currentHeading != null && timestamp - currentHeading.SystemTime < TimeSpan.FromSeconds(5))
					{
						var lvWorld = linearVelocity.Rotate3D(currentHeading.Heading, currentPitchRoll.Pitch, currentPitchRoll.Roll);
						target.PublishWorld(new LinearVelocityObservation(timestamp, ReferenceFrame.World, lvWorld.X, lvWorld.Y, lvWorld.Z));

						var laWorld = linearAcceleration.Rotate3D(currentHeading.Heading, currentPitchRoll.Pitch, currentPitchRoll.Roll);
						target.PublishWorld(new LinearAccelerationObservation(timestamp, ReferenceFrame.World, laWorld.X, laWorld.Y, laWorld.Z));
					}
				}
			}
			catch (Exception error)
			{
				// Errors are only traced; the continuation in TrySolveGeneralMotion still resets
				// the flag.
				Trace.WriteLine($"DoRemoteAccelerationEx1: Error: {error.Message}");
			}
		}

		#endregion

		#region ILoadable

		public void Load()
		{ }

		/// <summary>
		/// Loads each non-null observer. If any targets exist, it creates the Targets node and
		/// attaches and loads each target. Because the body is one try block, a failure silently
		/// skips every later step.
		/// </summary>
		public void OnLoaded()
		{
			try
			{
				if (this.headingObserver != null)
					this.headingObserver.Load();

				if (this.pitchRollObserver != null)
					this.pitchRollObserver.Load();

				if (this.heaveObserver != null)
					this.heaveObserver.Load();

				if (this.linearVelocityObserver != null)
					this.linearVelocityObserver.Load();

				if (this.linearAccelerationObserver != null)
					this.linearAccelerationObserver.Load();

				if (this.angularVelocityObserver != null)
					this.angularVelocityObserver.Load();

				if (this.angularAccelerationObserver != null)
					this.angularAccelerationObserver.Load();

				if (this.remoteTargets.Any())
				{
					this.AddTargetsParent();

					foreach (var target in this.remoteTargets)
					{
						this.targetsParent.AddChild(target.DataSource);
						target.Load();
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Reverses OnLoaded and also detaches the four internal result sources and their parent. A
		/// single try block means an exception skips every later step.
		/// </summary>
		public void Unload()
		{
			try
			{
				if (this.headingObserver != null)
					this.headingObserver.Unload();

				if (this.pitchRollObserver != null)
					this.pitchRollObserver.Unload();

				if (this.heaveObserver != null)
					this.heaveObserver.Unload();

				if (this.linearVelocityObserver != null)
					this.linearVelocityObserver.Unload();

				if (this.linearAccelerationObserver != null)
					this.linearAccelerationObserver.Unload();

				if (this.angularVelocityObserver != null)
					this.angularVelocityObserver.Unload();

				if (this.angularAccelerationObserver != null)
					this.angularAccelerationObserver.Unload();

				foreach (var target in this.remoteTargets)
				{
					target.Unload();
					this.targetsParent.RemoveChild(target.DataSource);
				}

				this.RemoveTargetsParent();

				this.internalResultsDataSource.RemoveChild(this.unbiasedPitchRollDataSource);
				this.internalResultsDataSource.RemoveChild(this.pitchRollBiasDataSource);
				this.internalResultsDataSource.RemoveChild(this.linearVelocityOriginDataSource);
				this.internalResultsDataSource.RemoveChild(this.linearAccelerationOriginDataSource);
				this.DataSource.RemoveChild(this.internalResultsDataSource);
			}
			catch { }
		}

		public void OnUnloaded()
		{ }

		#endregion

		#region Updaters

		/// <summary>
		/// Each Update overload assigns through the matching private setter, which replaces and
		/// rewires the observer.
		/// </summary>
		public void Update(DataSource<HeaveObservation> heaveDataSource)
		{
			this.HeaveDataSource = heaveDataSource;
		}

		public void Update(DataSource<PitchRollObservation> pitchRollDataSource)
		{
			this.PitchRollDataSource = pitchRollDataSource;
		}

		public void Update(DataSource<LinearVelocityObservation> dataSource)
		{
			this.LinearVelocityDataSource = dataSource;
		}

		public void Update(DataSource<LinearAccelerationObservation> dataSource)
		{
			this.LinearAccelerationDataSource = dataSource;
		}

		public void Update(DataSource<AngularVelocityObservation> dataSource)
		{
			this.AngularVelocityDataSource = dataSource;
		}

		public void Update(DataSource<AngularAccelerationObservation> dataSource)
		{
			this.AngularAccelerationDataSource = dataSource;
		}

		public void Update(DataSource<HeadingObservation> headingDataSource)
		{
			this.HeadingDataSource = headingDataSource;
		}

		/// <summary>
		/// A null value is ignored, so the property never becomes null. The solves read the
		/// property each time, so a replacement takes effect on the next solve.
		/// </summary>
		public void UpdateHeaveSensor(SensorConfiguration value)
		{
			if (value == null)
				return;

			this.HeaveSensorConfiguration = value;
		}

		public void UpdateImuSensor(SensorConfiguration value)
		{
			if (value == null)
				return;

			this.ImuSensorConfiguration = value;
		}

		private void AddTargetsParent()
		{
			// lazily create the targets parent
			if (this.targetsParent == null)
				this.targetsParent = this.DataSource.AddChild("Targets", "Targets", null);
		}

		private void RemoveTargetsParent()
		{
			// delete targets parent if there are no children left
			if (this.targetsParent != null)
			{
				this.DataSource.RemoveChild(this.targetsParent);
				this.targetsParent = null;
			}
		}

		/// <summary>
		/// Takes effect on the next pitch/roll observation. While filtering is off the filters are
		/// not fed, so turning it back on resumes from their previous state.
		/// </summary>
		public void UpdateIsPitchRollFilterEnabled(bool isPitchRollFilterEnabled)
		{
			this.IsPitchRollFilterEnabled = isPitchRollFilterEnabled;
		}

		#region Pitch/Roll Filter

		/// <summary>
		/// return the strategy type corresponding to the current filter strategy
		/// </summary>
		/// <returns></returns>
		public FilterStrategyType GetFilterStrategyType()
		{
			// Checks EMA, then MMA, then SMA using is, so a subclass reports its base type. Any
			// other type reports NoOp. Only the pitch filter is inspected.
			var filterStrategy = this.GetFilterStrategy();
			if (filterStrategy is EMAFilterStrategy)
				return FilterStrategyType.EMA;
			else if (filterStrategy is MMAFilterStrategy)
				return FilterStrategyType.MMA;
			else if (filterStrategy is SMAFilterStrategy)
				return FilterStrategyType.SMA;
			else
				return FilterStrategyType.NoOp;
		}

		/// <summary>
		/// return the current filter strategy
		/// </summary>
		/// <returns></returns>
		public IFilterStrategy GetFilterStrategy()
		{
			// Returns the pitch filter instance itself; the roll filter is a separate twin with
			// the same type and period.
			return this.pitchFilter;
		}

		/// <summary>
		/// update the current filter strategy
		/// </summary>
		/// <param name="filterStrategy"></param>
		public void UpdateFilter(IFilterStrategy filterStrategy)
		{
			// Builds fresh pitch and roll filters from the given filter's period instead of
			// sharing it, which restarts their running state. Any other type throws before
			// ConfigChanged is raised and leaves the old filters in place. The biases keep their
			// values until the next pitch/roll observation.
			if (filterStrategy is EMAFilterStrategy)
			{
				var filter = filterStrategy as EMAFilterStrategy;
				this.pitchFilter = new EMAFilterStrategy(filter.Period);
				this.rollFilter = new EMAFilterStrategy(filter.Period);
			}
			else if (filterStrategy is MMAFilterStrategy)
			{
				var filter = filterStrategy as MMAFilterStrategy;
				this.pitchFilter = new MMAFilterStrategy(filter.Period);
				this.rollFilter = new MMAFilterStrategy(filter.Period);
			}
			else if (filterStrategy is SMAFilterStrategy)
			{
				var filter = filterStrategy as SMAFilterStrategy;
				this.pitchFilter = new SMAFilterStrategy(filter.Period);
				this.rollFilter = new SMAFilterStrategy(filter.Period);
			}
			else
			{
				throw new ArgumentException();
			}
			this.NotifyConfigChanged();
		}
		#endregion
		#endregion
	}

	#endregion
}
