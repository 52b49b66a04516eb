/*
 * Holds a sound velocity profile as a list of depth samples and answers velocity queries against
 * it. Each SoundVelocity sample carries a depth, measured and calculated velocity and water
 * properties, and the profile adds an identity, a time, a position, an uncertainty and processing
 * settings. Both types round-trip through XML: the XElement constructors read what ToXElement
 * writes, and defaults fill any missing element. The query methods treat the list as sorted by
 * increasing depth. They use the end samples' velocities outside the profile and interpolate
 * linearly inside it, always pairing the result with SigmaSoundVelocity. Listeners hear about
 * edits only when a caller invokes NotifyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Xml.Linq;

using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Acoustics.Models
{
	/// <summary>
	/// The profile is itself the sample list, so Add, Count, IndexOf and the indexer act directly
	/// on the samples, and nothing here sorts them.
	/// </summary>
	public class SoundVelocityProfile : List<SoundVelocity>, IUniqueName
	{
		// private members
		private const string DefaultFilename = "OldVelocityProfile.xml";

		#region Defaults
		/// <summary>
		/// Default sound_velocity value in metres per second if no values are entered
		/// in load/calibrate sound velocity dialogs.
		/// </summary>
		public readonly Speed DefaultSoundVelocity = Speed.FromMetersPerSecond(1500.0);
		/// <summary>
		/// Uncertainty given to every profile unless the XML supplies SigmaSoundVelocity; it is
		/// returned as the second item of each velocity query.
		/// </summary>
		public readonly Speed DefaultSigmaSoundVelocity = Speed.FromMetersPerSecond(0.02);
		#endregion

		/// <summary>
		/// Gives each new profile a fresh Id, the current UTC time, a default position and no
		/// samples; the XElement constructor relies on these as fallbacks.
		/// </summary>
		public SoundVelocityProfile()
		{
			Id = Guid.NewGuid();
			Name = string.Empty;
			Time = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc);
			Geographic2D = new Geographic2D(Geographic2D.Default);
			Description = string.Empty;
			IsMultiPoint = true;
			SigmaSoundVelocity = DefaultSigmaSoundVelocity;
			ProcessingSettings = new ProcessingSpec();
		}
		/// <summary>
		/// Runs the default constructor first, so any attribute or element absent from the XML
		/// keeps its default. A malformed Id or Time string throws from Guid.Parse or
		/// DateTime.Parse. A sample that fails to load is only traced and skipped, so the profile
		/// can end up with fewer samples than the XML lists.
		/// </summary>
		public SoundVelocityProfile(XElement element) : this()
		{
			Name = (string)element.Attribute("Name") ?? string.Empty;

			XElement psp = element.Element("ProcessingSettings");
			if (psp != null)
			{
				ProcessingSettings.FromXElement(psp);
			}

			string id = (string) element.Attribute("Id");
			if (id != null)
			{
				Id = Guid.Parse(id);
			}
			string time = (string)element.Attribute("Time");
			if (time != null)
			{
				Time = DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
				// Parse adjusts any stated offset to UTC. The kind is then forced to UTC without
				// shifting the value.
				Time = DateTime.SpecifyKind(Time, DateTimeKind.Utc);
			}

			XElement ge = element.Element("Geographic2D");
			if (ge != null)
			{
				Geographic2D = new Geographic2D(ge);
			}

			XElement sv = element.Element("SigmaSoundVelocity");
			SigmaSoundVelocity = sv != null ? new Speed(sv) : DefaultSigmaSoundVelocity;

			Description = (string)element.Attribute("Description") ?? string.Empty;

			IEnumerable<XElement> items = element.Elements("SV");
			// IsMultiPoint is true when the attribute is absent.
			IsMultiPoint = (bool?)element.Attribute("IsMultiPoint") ?? true;

			foreach(XElement item in items)
			{
				try
				{
					SoundVelocity svd = new SoundVelocity(item);
					// Samples are appended in document order without sorting, so the XML must
					// already list them by increasing depth for the queries to give correct
					// results.
					Add(svd);
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine($"Failed to load SVP item: {ex.Message}");
				}
			}		
		}
		/// <summary>
		/// Writes the attributes, processing settings and uncertainty every time, but the position
		/// and samples only when the profile has samples. If writing a sample throws, the message
		/// is traced and the element is returned with whatever was added before the failure.
		/// </summary>
		public XElement ToXElement(XName name)
		{
			XElement element = new XElement(name,
				new XAttribute("Version", "1.0"),
				new XAttribute("Name", Name),
				new XAttribute("Id", Id),
				new XAttribute("Time", Time),
                new XAttribute("IsMultiPoint", IsMultiPoint),
				new XAttribute("Description", Description)
			);
			element.Add(ProcessingSettings.ToXElement("ProcessingSettings"));
			element.Add(SigmaSoundVelocity.ToXElement("SigmaSoundVelocity"));
			if (Count > 0)
			{
				try
				{
					element.Add(Geographic2D.ToXElement("Geographic2D"));
					foreach (SoundVelocity s in this)
					{
						element.Add(s.ToXElement("SV"));
					}
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine($"Failed to save SVP: {ex.Message}");
				}
			}
			return element;
		}


        private string WorkingFilePath
        {
            get
            {
                // Both parts are relative, so the result is relative and resolves against the
                // process's current directory.
                return Path.Combine(@"Shared\Working", DefaultFilename);
            }
        }

        public string Name { get; set; }
		public Guid Id { get; set; }
		public int DbId { get; set; }
		public Geographic2D Geographic2D { get; set; }
        public DateTime Time { get; set; }
        public string Description { get; set; }
        public bool IsMultiPoint { get; set; }
        /// <summary>
        /// Recomputed from Geographic2D on every read, so it always follows the current position.
        /// </summary>
        public Projected2D Projected2D
        {
            get
            {
                return Geographic2D.ToProjected2D();
            }
        }
		public Speed SigmaSoundVelocity { get; set; }
		public ProcessingSpec ProcessingSettings { get; set; }
        public int DepthCalcId { get; set; }

		/// <summary>
		/// Given a depth, interpolates between depth-velocity pairs until it finds the right velocity.
		/// Returns velocity found for points above the max and below the min of the SVP and the default_sound_velocity for an empty SVP.
		/// </summary>
		/// <param name="depth"></param>
		/// <returns></returns>
		public Tuple<Speed, Speed> GetSoundVelocity(Length depth)
		{
			// An empty profile yields DefaultSoundVelocity. A single sample, a depth above the
			// first sample, or a depth at or below the last sample each yields that end sample's
			// velocity. Otherwise the loop finds the first sample deeper than depth and
			// interpolates back toward the sample before it.
			if (Count == 0) return Tuple.Create(DefaultSoundVelocity, SigmaSoundVelocity);
			if (Count == 1) return Tuple.Create(this.First().Velocity, SigmaSoundVelocity);
			if (depth < this.First().Depth) return Tuple.Create(this.First().Velocity, SigmaSoundVelocity);
			if (depth >= this.Last().Depth) return Tuple.Create(this.Last().Velocity, SigmaSoundVelocity);

			// we know it's between two measurements, to find the upper one just look, and the lower one is the index below it
			Speed val = this.First().Velocity;
			foreach (SoundVelocity d in this)
			{
				if (depth < d.Depth)
				{
					// The match is deeper than the query depth, which is at least the first
					// sample's depth, so it cannot equal the first sample, and i − 1 is always a
					// valid index.
					int i = IndexOf(d);
					// The velocity difference is converted to metres per second before it is
					// divided by the depth gap in metres, so dz is a gradient per metre.
					Speed slope = (this[i].Velocity - this[i - 1].Velocity).ToMetersPerSecond();
                    double dz = slope.Value / (this[i].Depth.Metres - this[i - 1].Depth.Metres);
                    Length h = depth - this[i].Depth;
                    // slope now holds the deeper sample's velocity, the base the offset h × dz is
                    // added to; h is negative because depth lies above this sample.
                    slope = this[i].Velocity;

					// Example with samples (10 m, 1500) and (20 m, 1510) and depth 15 m: the loop
					// stops at 20 m, dz = 10 / 10 = 1, h = −5, and the result is 1510 − 5 = 1505.
					return Tuple.Create(slope.Add(h.Metres * dz), SigmaSoundVelocity);
				}
			}
			// should not reach here
			return Tuple.Create(val, SigmaSoundVelocity);
		}

        /// <summary>
        /// Given two depths, interpolates between depth-velocity pairs until it finds the right velocity.
        /// Returns averaged velocity for points above and below the min and max of the SVP and the default_sound_velocity for an empty SVP.
        /// </summary>
        /// <param name="depth1"></param>
        /// <param name="depth2"></param>
        /// <returns></returns>
        public Tuple<Speed, Speed> GetSoundVelocity(Length depth1, Length depth2)
        {
            // Averages the velocities at the two ends of a depth interval. The depths may come in
            // either order and are swapped so that upperDepth is the shallower. If the whole
            // interval lies at or above the shallowest sample, the first sample's velocity is
            // returned; if it lies at or below the deepest, the last sample's is.
            if (Count == 0) return Tuple.Create(DefaultSoundVelocity, SigmaSoundVelocity);
            if (Count == 1) return Tuple.Create(this.First().Velocity, SigmaSoundVelocity);

            Length upperDepth = depth1;
            Length lowerDepth = depth2;

            if (depth1 > depth2)
            {
                upperDepth = depth2;
                lowerDepth = depth1;
            }

            Length minDepth = this.Min(sv => sv.Depth);
            Length maxDepth = this.Max(sv => sv.Depth);

            if (lowerDepth <= minDepth)
                return Tuple.Create(this.First().Velocity, SigmaSoundVelocity); // shallower than the whole svp
            if (upperDepth >= maxDepth)
                return Tuple.Create(this.Last().Velocity, SigmaSoundVelocity);  // deeper than the whole svp

            // entire profile is in range, so we know we're between two measurements, to find the upper one just look, 
            // and the lower one is the index below it

            Speed topSpeed = this.First().Velocity;
            // A zero or positive diff means upperDepth is at or above the first sample, so
            // topSpeed keeps the first velocity without interpolating.
            Length diff = this.First().Depth - upperDepth;
            lock (svpMonitor)
            {
                if (diff.Value < 0)
                {
                    // svUp is the deepest sample at or above upperDepth and svLow the shallowest
                    // at or below it. A sample exactly at upperDepth is both, and Interpolate then
                    // returns its own velocity.
                    SoundVelocity svUp = this.Where((svd) => svd.Depth <= upperDepth).Last();
                    SoundVelocity svLow = this.Where((svd) => svd.Depth >= upperDepth).First();
                    topSpeed = Interpolate(svUp, svLow, upperDepth);
                }
                Speed bottomSpeed = this.Last().Velocity;
                diff = lowerDepth - this.Last().Depth;
                if (diff.Value < 0)
                {
                    // A sample lying exactly at lowerDepth is taken as the upper bound, so its
                    // own velocity is used.
                    SoundVelocity svUp = this.Where((svd) => svd.Depth <= lowerDepth).Last();
                    SoundVelocity svLow = this.Where((svd) => svd.Depth > lowerDepth).First();
                    bottomSpeed = Interpolate(svUp, svLow, lowerDepth);
                }
                // Example with samples (10, 1500), (20, 1510), (30, 1530) and depths 25 and 15:
                // they swap to 15 and 25, topSpeed interpolates to 1505, bottomSpeed to 1520, and
                // the average is 1512.5.
                Speed average = (topSpeed + bottomSpeed).Divide(2.0);

                return Tuple.Create(average, SigmaSoundVelocity);
            } 
        }

        /// <summary>
        /// Interpolate a velocity linearly between two measured depths
        /// </summary>
        /// <param name="upper"></param>
        /// <param name="lower"></param>
        /// <param name="depth"></param>
        /// <returns></returns>
        private Speed Interpolate(SoundVelocity upper ,SoundVelocity lower, Length depth)
        {
            // Blends linearly from upper toward lower by the fraction h / dz of the gap. A gap
            // whose value is below 0.1, including zero, returns the upper velocity, so the
            // division never runs on a near-zero gap.
            Length dz = lower.Depth - upper.Depth;

            if (dz.Value < 0.1)
                return upper.Velocity;

            Speed dv = lower.Velocity - upper.Velocity;

            Length h = depth - upper.Depth;

            // Example: upper (20 m, 1510), lower (30 m, 1530), depth 25 m gives 1510 + 20 × 5 / 10
            // = 1520.
            Speed val = dv.Multiply(h.Metres / dz.Metres);

            return upper.Velocity + val;
        }



        /// <summary>
        /// Returns the velocity change per metre of depth, in metres per second per metre, for the
        /// segment around depth. Depths above the first sample use the first segment, and depths at
        /// or below the last use the last segment. Fewer than two samples give 0.0.
        /// </summary>
        internal double GetSoundVelocityGradient(Length depth)
        {
			int i = 0;

			if (Count > 1)
			{
				Speed slope;
				if (depth < this.First().Depth)
				{
					slope = this[1].Velocity - this[0].Velocity;
					slope = slope.ToMetersPerSecond();
					return slope.Value / (this[1].Depth.Metres - this[0].Depth.Metres);
				}
				if (depth >= this.Last().Depth)
				{
					i = Count - 1;
					slope = this[i].Velocity - this[i - 1].Velocity;
					slope = slope.ToMetersPerSecond();
					return slope.Value / (this[i].Depth.Metres - this[i - 1].Depth.Metres);
				}

				// we know it's between two measurements, to find the upper one just look, and the lower one is the index below it
				foreach (SoundVelocity d in this)
				{
					if (depth < d.Depth)
					{
						i = IndexOf(d);
						slope = this[i].Velocity - this[i - 1].Velocity;
						slope = slope.ToMetersPerSecond();
						return slope.Value / (this[i].Depth.Metres - this[i - 1].Depth.Metres);
					}
				}
			}

			return 0.0;
        }

		/// <summary>
		/// Raised only through NotifyChanged; List methods such as Add do not raise it.
		/// </summary>
		public event EventHandler<EventArgs> Changed;
        /// <summary>
        /// Lock object taken by the two-depth GetSoundVelocity.
        /// </summary>
        private object svpMonitor = new object();

        public void NotifyChanged()
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation. An exception from any handler is swallowed, and
			// it also stops later handlers in the list from running.
			EventHandler<EventArgs> temp = Changed;
			if (temp != null)
			{
				try
				{
					temp(this, EventArgs.Empty);
				}
				catch { }
			}
		}
    }

	// Display values
	public class ValueSoundVelocity
	{
		public double CalcVelocity { get; set; }
		public double Velocity { get; set; }
		public double Pressure { get; set; }
		public double Depth { get; set; }
		/// <summary>
		/// The negated depth, so a depth of 12 shows as −12.
		/// </summary>
		public double Height => -Depth;
		public double Temperature { get; set; }
		public double Density { get; set; }
	}
	public class SoundVelocity : System.IEquatable<SoundVelocity>
	{
		/// <summary>
		/// These defaults apply only to samples built here. The XElement constructor does not call
		/// this one, so a missing optional XML field becomes Invalid rather than taking these
		/// values.
		/// </summary>
		public SoundVelocity()
		{
			Depth = new Length(0.0, LengthUnit.Metre);
			Velocity = new Speed(1500.0, SpeedUnit.MetresPerSecond);
			Pressure = Pressure.FromDecibars(0.0);
			Density = Density.FromKilogramsPerCubicMetre(1030.0);
			CalculatedVelocity = Speed.FromMetersPerSecond(1500.0);
			Temperature = Temperature.FromCelcius(20.0);
			Conductivity = Conductivity.FromMilliSiemensPerMetre(0.32);
			Salinity = 0.0;
			IsUsed = true;
		} 
		public SoundVelocity(SoundVelocity other)
		{
			UpdateFrom(other);
		}
		/// <summary>
		/// Overwrites all twelve properties, Id included, with other's values; a null other throws
		/// NullReferenceException.
		/// </summary>
		public void UpdateFrom(SoundVelocity other)
		{
			Id = other.Id;
			Density = other.Density;
			Depth = other.Depth;
			DepthDeviation = other.DepthDeviation;
			Velocity = other.Velocity;
			CalculatedVelocity = other.CalculatedVelocity;
			Pressure = other.Pressure;
			Temperature = other.Temperature;
			Conductivity = other.Conductivity;
			Salinity = other.Salinity;
			IsUsed = other.IsUsed;
            StandardOceanDepth = other.StandardOceanDepth;
		}

		/// <summary>
		/// Depth is read with no fallback. StandardOceanDepth falls back to Depth, and Velocity
		/// falls back to 1500 and is read as metres per second to match ToXElement. Optional
		/// measurements that are absent become their type's Invalid value. Salinity keeps its
		/// current value, 0, when absent, and IsUsed defaults to true. Id and DepthDeviation are
		/// not read.
		/// </summary>
		public SoundVelocity(XElement xElement)
		{
			Depth = new Length(xElement.Element("Depth"));
			StandardOceanDepth = (Length?)xElement.Element("StandardOceanDepth") ?? Depth;
			Velocity = new Speed((double?)xElement.Element("Velocity") ?? 1500.0, SpeedUnit.MetresPerSecond);
			XElement ele = xElement.Element("CalculatedVelocity");
			CalculatedVelocity = (ele == null) ? Speed.Invalid : new Speed(ele);
			ele = xElement.Element("Pressure");
			Pressure = (ele == null) ? Pressure.Invalid : new Pressure(ele);
			ele = xElement.Element("Temperature");
			Temperature = (ele == null) ? Temperature.Invalid : new Temperature(ele);
			ele = xElement.Element("Conductivity");
			Conductivity = (ele == null) ? Conductivity.Invalid : new Conductivity(ele);
			ele = xElement.Element("Density");
			Density = (ele == null) ? Density.Invalid : new Density(ele);
			Salinity = (double?)xElement.Element("Salinity") ?? Salinity;
			IsUsed = xElement.GetElementValue<bool>("IsUsed", true);
		}
		public int Id { get; set; }
		public Length Depth { get; set; }
        public Length StandardOceanDepth { get; set; }
		public Length DepthDeviation { get; set; }
		public Speed Velocity { get; set; }
		public Speed CalculatedVelocity { get; set; }
		public Pressure Pressure { get; set; }
		public Density Density { get; set; }
		public Temperature Temperature { get; set; }
		public Conductivity Conductivity { get; set; }
		public double Salinity { get; set; }
		public bool IsUsed { get; set; }
		/// <summary>
		/// Velocity is written as a bare number in metres per second, the form the XElement
		/// constructor reads back. Id and DepthDeviation are not written, so they are lost in a
		/// round trip.
		/// </summary>
		public XElement ToXElement(XName name)
		{
			return new XElement(name,
					new XAttribute("Version", "1.0"),
					Depth.ToXElement("Depth"),
					StandardOceanDepth.ToXElement("StandardOceanDepth"),
					new XElement("Velocity", Velocity.ToMetersPerSecond().Value),
					Density.ToXElement("Density"),
					Temperature.ToXElement("Temperature"),
					Conductivity.ToXElement("Conductivity"),
					CalculatedVelocity.ToXElement("CalculatedVelocity"),
					Pressure.ToXElement("Pressure"),
					new XElement("Salinity", Salinity),
					new XElement("IsUsed", IsUsed)
			);
		}
		/// <summary>
		/// Converts each quantity to the display unit held in the preference classes; Conductivity
		/// and Salinity are not copied.
		/// </summary>
		public ValueSoundVelocity GetValues()
		{
			ValueSoundVelocity vsv = new ValueSoundVelocity();
			vsv.Density = Density.ToUnitType(DensityPreferences.DefaultDisplayDensityUoM).Value;
			vsv.Depth = Depth.DisplayElevationValue;
			vsv.CalcVelocity = CalculatedVelocity.ToUnitType(SpeedPreferences.DisplaySoundVelocityUoM).Value;
			vsv.Velocity = Velocity.ToUnitType(SpeedPreferences.DisplaySoundVelocityUoM).Value;
			vsv.Temperature = Temperature.ToUnitType(TemperaturePreferences.DisplayTemperatureUoM).Value;
			vsv.Pressure = Pressure.ToUnitType(PressurePreferences.DisplayUnit).Value;
			return vsv;
		}
		/// <summary>
		/// Returns the velocity in feet per second.
		/// </summary>
		/// <param name="temperature"></param>
		/// <param name="pressureInDecibars"></param>
		/// <param name="salinity"></param>
		/// <param name="latitudeIn"></param>
		/// <returns></returns>
		public static SoundVelocity ComputeFromDelGrasso(double temperature, double pressureInDecibars, double salinity, double? latitudeIn = null)
		{
			// A null latitude is taken as 45 degrees. The gravity term grows with sin² of the
			// latitude and slightly with pressure, and the decibar pressure is divided by it
			// before it enters the polynomial.
			double latitude = latitudeIn ?? 45.0;
			double latRad = latitude * Math.PI / 180.0;
			double gravityCalc = 9.780318 * (1.0 + (5.2788e-3 + 2.36e-5 * Math.Pow(Math.Sin(latRad), 2.0)) * Math.Pow(Math.Sin(latRad), 2.0));
			double gravity = gravityCalc + 1.092e-6 * pressureInDecibars;
			double pressure = pressureInDecibars / gravity;

			double p = pressure;
			double t = temperature;
			double s = salinity;

			const double C0 = 1402.392;
			const double CT = 5.012285;
			const double CTT = -0.0551184;
			// ReSharper disable once InconsistentNaming
			const double CTTT = 0.000221649;
			const double CS = 1.32953;
			// ReSharper disable once InconsistentNaming
			const double CSS = 0.0001288598;
			const double CP = 0.1560592;
			const double CPP = 0.00002449993;
			const double CPPP = -0.000000008833959;
			const double CST = -0.01275936;
			const double CTP = 0.006353509;
			const double CTTP = 0.00000002656174;
			const double CTPP = -0.000001593895;
			const double CTTTP = 0.0000000005222483;
			const double CSTT = -0.0000004383615;
			const double CPST = -0.000000001616745;
			const double CSSTP = 0.00009688441;
			const double CPSTP = 0.000004857614;
			const double CTST = -0.0003406824;

			double cTemp = (CT + (CTT + CTTT * t) * t) * t;
			double cSalinity = (CS + CSS * s) * s;
			double cPressure = (CP + (CPP + CPPP * p) * p) * p;
			double cTempPres = CST * t * s + CTP * t * p + CTTP * t * t * p * p;
			cTempPres += CTPP * t * p * p + CTTTP * t * p * p * p + CSTT * t * t * t * p;
			cTempPres = cTempPres + CPST * s * s * p * p + CSSTP * t * t * s + CPSTP * t * s * s * p + CTST * t * s * p;

			// Sum of a constant, the temperature, salinity and pressure polynomials and the cross
			// terms, in metres per second before conversion.
			double velocity = C0 + cTemp + cSalinity + cPressure + cTempPres;

			// Only Velocity and Depth are set. Every other property keeps its default-constructor
			// value, so CalculatedVelocity stays 1500 m/s and Temperature 20 °C whatever the
			// inputs. Depth comes from the decibar pressure and the latitude, not from the
			// gravity-scaled value.
			SoundVelocity sv = new SoundVelocity
			{
				Velocity = Speed.FromMetersPerSecond(velocity).ToFeetPerSecond(),
				Depth = Common.SeaWaterCalcs.SeaWaterCalcs.PressureToDepthUnesco(new Pressure(pressureInDecibars, PressureUnit.DBAR), Latitude.FromDegrees(latitude))
			};

			return sv;
		}
		 
		/// <summary>
		/// Compares every property except Id through each unit type's Equals. List methods such as
		/// IndexOf and Contains on the profile use this comparison.
		/// </summary>
		public bool Equals(SoundVelocity other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			var depthEqual = Depth.Equals(other.Depth);
			var standardOceanDepthEqual = StandardOceanDepth.Equals(other.StandardOceanDepth);
			var depthDeviationEqual = DepthDeviation.Equals(other.DepthDeviation);
			var velocityEqual = Velocity.Equals(other.Velocity);
			var calculatedVelocityEqual = CalculatedVelocity.Equals(other.CalculatedVelocity);
			var pressureEqual = Pressure.Equals(other.Pressure);
			var densityEqual = Density.Equals(other.Density);
			var temperatureEqual = Temperature.Equals(other.Temperature);
			var conductivityEqual = Conductivity.Equals(other.Conductivity);
			var salinityEqual = Salinity.Equals(other.Salinity);
			var isUsedEqual = IsUsed == other.IsUsed;
			return
				depthEqual && standardOceanDepthEqual && depthDeviationEqual && velocityEqual &&
				calculatedVelocityEqual && pressureEqual && densityEqual && temperatureEqual && conductivityEqual &&
				salinityEqual && isUsedEqual;
		}
	}
}
