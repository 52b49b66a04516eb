/*
 * Maps each supported observation type to its formatter in three parallel ways: from a live query
 * data provider, from a saved XML element, and from a provider together with a FormatterConfig.
 * The two Create overloads build a Formatter object. One chooses by the provider's runtime generic
 * type, the other by the type name stored in the element's Type attribute.
 * CreateObservationFormatter instead builds an IObservationFormatter through each formatter
 * class's static CreateFormatter method, passing units, formats and, for geographic and event
 * data, a coordinate reference system. All three methods list the same 33 observation types, and
 * each ends in NotImplementedException when nothing matches.
 */
namespace ElleVo.DataArchive.Query.Models
{
    using System;
    using System.Linq;
    using System.Xml.Linq;

    using ElleVo.Common.Extensions;

    using Geodetics;

    using Common.Units;

    using Formatters.Models;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// Holds no state: each method is a self-contained chain of type tests, so the methods can be
    /// called in any order and independently of each other.
    /// </summary>
    static class FormatterFactory
    {
        /// <summary>
        /// Create data formatters from the source associated with this report query
        /// </summary>
        /// <param name="provider">The data source for this query</param>
        /// <param name="headerIsFullPath">Whether the column header uses the full path of the data source</param>
        /// <returns>The formatter</returns>
        public static Formatter Create(IQueryDataProvider provider, bool headerIsFullPath = false)
        {
            // Each test checks the provider's runtime type against one closed
            // QueryDataSourceProvider type, so a subclass of such a closed type also matches. A
            // null provider fails every is test and falls through to the NotImplementedException
            // at the end rather than causing a null dereference.
            if (provider is QueryDataSourceProvider<Geographic2DObservation>)
            {
                // The as cast repeats the is test on the same reference, so it does not yield null
                // here. headerIsFullPath is forwarded unchanged, so the formatter, not this
                // factory, applies the choice of column header; it defaults to false when callers
                // omit it.
                return new Geographic2DFormatter(provider as QueryDataSourceProvider<Geographic2DObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<DistanceObservation>)
            {
                return new DistanceFormatter(provider as QueryDataSourceProvider<DistanceObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<AngleObservation>)
            {
                return new AngleFormatter(provider as QueryDataSourceProvider<AngleObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<HeadingObservation>)
            {
                return new HeadingFormatter(provider as QueryDataSourceProvider<HeadingObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<PitchRollObservation>)
            {
                return new PitchRollFormatter(provider as QueryDataSourceProvider<PitchRollObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<ElevationObservation>)
            {
                return new ElevationFormatter(provider as QueryDataSourceProvider<ElevationObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<HeaveObservation>)
            {
                return new HeaveFormatter(provider as QueryDataSourceProvider<HeaveObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<SurgeSwayObservation>)
            {
                return new SurgeSwayFormatter(provider as QueryDataSourceProvider<SurgeSwayObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<YawObservation>)
            {
                return new YawFormatter(provider as QueryDataSourceProvider<YawObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<VelocityHorizontalObservation>)
            {
                return new VelocityHorizontalFormatter(provider as QueryDataSourceProvider<VelocityHorizontalObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<VelocityVerticalObservation>)
            {
                return new VelocityVerticalFormatter(provider as QueryDataSourceProvider<VelocityVerticalObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<SpeedObservation>)
            {
                return new SpeedFormatter(provider as QueryDataSourceProvider<SpeedObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<ForceObservation>)
            {
                return new ForceFormatter(provider as QueryDataSourceProvider<ForceObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<PressureObservation>)
            {
                return new PressureFormatter(provider as QueryDataSourceProvider<PressureObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<TemperatureObservation>)
            {
                return new TemperatureFormatter(provider as QueryDataSourceProvider<TemperatureObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<TotalStationObservation>)
            {
                return new TotalStationFormatter(provider as QueryDataSourceProvider<TotalStationObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<UsblObservation>)
            {
                return new UsblFormatter(provider as QueryDataSourceProvider<UsblObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<DoubleObservation>)
            {
                // Double, Integer and Boolean providers each get their own formatter class, just
                // like the unit-bearing kinds above, so each primitive kind must keep a separate
                // branch.
                return new DoubleFormatter(provider as QueryDataSourceProvider<DoubleObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<IntegerObservation>)
            {
                return new IntegerFormatter(provider as QueryDataSourceProvider<IntegerObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<RelativePositionObservation>)
            {
                return new RelativePositionFormatter(provider as QueryDataSourceProvider<RelativePositionObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<TorqueObservation>)
            {
                return new TorqueFormatter(provider as QueryDataSourceProvider<TorqueObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<BooleanObservation>)
            {
                return new BooleanFormatter(provider as QueryDataSourceProvider<BooleanObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<LinearVelocityObservation>)
            {
                return new LinearVelocityFormatter(provider as QueryDataSourceProvider<LinearVelocityObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<LinearAccelerationObservation>)
            {
                return new LinearAccelerationFormatter(provider as QueryDataSourceProvider<LinearAccelerationObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<AngularVelocityObservation>)
            {
                return new AngularVelocityFormatter(provider as QueryDataSourceProvider<AngularVelocityObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<AngularAccelerationObservation>)
            {
                return new AngularAccelerationFormatter(provider as QueryDataSourceProvider<AngularAccelerationObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<LeverArmObservation>)
            {
                return new LeverArmFormatter(provider as QueryDataSourceProvider<LeverArmObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<DensityObservation>)
            {
                // The formatter classes for Density, String, TimeSpan, DistanceAngle and Event are
                // named with an ObservationFormatter suffix, unlike the rest; the XML overload and
                // CreateObservationFormatter use these same classes.
                return new DensityObservationFormatter(provider as QueryDataSourceProvider<DensityObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<ConductivityObservation>)
            {
                return new ConductivityFormatter(provider as QueryDataSourceProvider<ConductivityObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<StringObservation>)
            {
                return new StringObservationFormatter(provider as QueryDataSourceProvider<StringObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<TimeSpanObservation>)
            {
                return new TimeSpanObservationFormatter(provider as QueryDataSourceProvider<TimeSpanObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<DistanceAngleObservation>)
            {
                return new DistanceAngleObservationFormatter(provider as QueryDataSourceProvider<DistanceAngleObservation>, headerIsFullPath);
            }
            else if (provider is QueryDataSourceProvider<EventObservation>)
            {
                return new EventObservationFormatter(provider as QueryDataSourceProvider<EventObservation>, headerIsFullPath);
            }
            else
            {
                // Reached for a null provider or for any observation type without a branch above.
                // A new observation type needs a branch here, in the XML overload and in
                // CreateObservationFormatter; otherwise only the path that lacks it throws.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Create data formatter for the source associated with this report query
        /// </summary>
        public static Formatter Create(XElement element)
        {
            // The Type attribute must hold a name that Type.GetType can resolve. For a name that
            // is not assembly-qualified, it searches only the calling assembly and the core
            // library, and returns null when nothing is found. A null result matches no branch
            // below, so an unresolved name ends in NotImplementedException rather than a lookup
            // error. If the attribute value itself is null, Type.GetType throws
            // ArgumentNullException before any branch is tried.
            Type variableType = Type.GetType(element.GetAttributeValue<string>("Type"));

            // The comparison is exact type equality, so a subclass of an observation type does not
            // match its base class's branch, unlike the is tests in the provider overload. The
            // whole element, not just its Type attribute, is passed to the chosen formatter's
            // constructor.
            if (variableType == typeof(Geographic2DObservation))
            {
                return new Geographic2DFormatter(element);
            }
            else if (variableType == typeof(DistanceObservation))
            {
                return new DistanceFormatter(element);
            }
            else if (variableType == typeof(AngleObservation))
            {
                return new AngleFormatter(element);
            }
            else if (variableType == typeof(HeadingObservation))
            {
                return new HeadingFormatter(element);
            }
            else if (variableType == typeof(PitchRollObservation))
            {
                return new PitchRollFormatter(element);
            }
            else if (variableType == typeof(ElevationObservation))
            {
                return new ElevationFormatter(element);
            }
            else if (variableType == typeof(HeaveObservation))
            {
                return new HeaveFormatter(element);
            }
            else if (variableType == typeof(SurgeSwayObservation))
            {
                return new SurgeSwayFormatter(element);
            }
            else if (variableType == typeof(YawObservation))
            {
                return new YawFormatter(element);
            }
            else if (variableType == typeof(VelocityHorizontalObservation))
            {
                return new VelocityHorizontalFormatter(element);
            }
            else if (variableType == typeof(VelocityVerticalObservation))
            {
                return new VelocityVerticalFormatter(element);
            }
            else if (variableType == typeof(SpeedObservation))
            {
                return new SpeedFormatter(element);
            }
            else if (variableType == typeof(PressureObservation))
            {
                // Pressure is tested before Force here, and Conductivity sits earlier than in the
                // provider overload. With exact equality only one branch can match, so this order
                // has no effect on the result.
                return new PressureFormatter(element);
            }
            else if (variableType == typeof(ForceObservation))
            {
                return new ForceFormatter(element);
            }
            else if (variableType == typeof(ConductivityObservation))
            {
                return new ConductivityFormatter(element);
            }
            else if (variableType == typeof(TemperatureObservation))
            {
                return new TemperatureFormatter(element);
            }
            else if (variableType == typeof(TotalStationObservation))
            {
                return new TotalStationFormatter(element);
            }
            else if (variableType == typeof(UsblObservation))
            {
                return new UsblFormatter(element);
            }
            else if (variableType == typeof(DoubleObservation))
            {
                return new DoubleFormatter(element);
            }
            else if (variableType == typeof(IntegerObservation))
            {
                return new IntegerFormatter(element);
            }
            else if (variableType == typeof(BooleanObservation))
            {
                return new BooleanFormatter(element);
            }
            else if (variableType == typeof(TorqueObservation))
            {
                return new TorqueFormatter(element);
            }
            else if (variableType == typeof(RelativePositionObservation))
            {
                return new RelativePositionFormatter(element);
            }
            else if (variableType == typeof(LinearVelocityObservation))
            {
                return new LinearVelocityFormatter(element);
            }
            else if (variableType == typeof(LinearAccelerationObservation))
            {
                return new LinearAccelerationFormatter(element);
            }
            else if (variableType == typeof(AngularVelocityObservation))
            {
                return new AngularVelocityFormatter(element);
            }
            else if (variableType == typeof(AngularAccelerationObservation))
            {
                return new AngularAccelerationFormatter(element);
            }
            else if (variableType == typeof(LeverArmObservation))
            {
                return new LeverArmFormatter(element);
            }
            else if (variableType == typeof(DensityObservation))
            {
                return new DensityObservationFormatter(element);
            }
            else if (variableType == typeof(StringObservation))
            {
                return new StringObservationFormatter(element);
            }
            else if (variableType == typeof(TimeSpanObservation))
            {
                return new TimeSpanObservationFormatter(element);
            }
            else if (variableType == typeof(DistanceAngleObservation))
            {
                return new DistanceAngleObservationFormatter(element);
            }
            else if (variableType == typeof(EventObservation))
            {
                return new EventObservationFormatter(element);
            }
            else
            {
                // Reached when the Type attribute names an observation type with no branch above,
                // or a type that could not be resolved at all.
                throw new NotImplementedException();
            }
        }

        // Create data formatter for the data type provided
        public static IObservationFormatter CreateObservationFormatter(IQueryDataProvider provider, FormatterConfig config)
        {
            // Geographic2D data needs a horizontal coordinate reference system. The target system
            // is found by comparing config.TargetCrsId with the CrsCode of each system in the
            // Geodesy singleton's HorizontalSystems list, and the first match is taken.
            if (provider is QueryDataSourceProvider<Geographic2DObservation>)
            {
                var horizCrs = Geodesy.Instance.HorizontalSystems.FirstOrDefault(s => s.CrsCode == config.TargetCrsId);
                // FirstOrDefault yields null when no horizontal system carries that code. The
                // method then throws a general Exception naming the code and provider.Name,
                // instead of building a formatter without a CRS.
                if (horizCrs == null)
                {
                    throw new Exception($"CRS {config.TargetCrsId} not found in project. Cannot format Geographic2D data from source {provider.Name}");
                }
                // The resolved CRS object, not its code, is handed to the formatter together with
                // the whole config.
                return Geographic2DFormatter.CreateGeographic2DObservationFormatter(config, horizCrs);
            }
            else if (provider is QueryDataSourceProvider<EventObservation>)
            {
                // Event observations go through the same CRS lookup and the same failure as
                // Geographic2D, including the same error text, before the event formatter is
                // built.
                var horizCrs = Geodesy.Instance.HorizontalSystems.FirstOrDefault(s => s.CrsCode == config.TargetCrsId);
                if (horizCrs == null)
                {
                    throw new Exception($"CRS {config.TargetCrsId} not found in project. Cannot format Geographic2D data from source {provider.Name}");
                }
                return EventObservationFormatter.CreateEventFormatter(config, horizCrs);
            }
            else if (provider is QueryDataSourceProvider<DistanceObservation>)
            {
                // Single-value kinds read only the first entry of config.Items. LINQ's First
                // throws InvalidOperationException on an empty sequence, so the config must hold
                // at least one item for this branch and the others that call First.
                var formattableItem = config.Items.First();
                // The unit is found by matching SelectedUnit against the Code of each LengthUnits
                // entry. An unknown code yields null, which is passed on as the unit instead of
                // raising an error here.
                return DistanceFormatter.CreateFormatter(LengthUnits.Units.FirstOrDefault(s => s.Code == formattableItem.SelectedUnit), formattableItem.Format);
            }
            else if (provider is QueryDataSourceProvider<AngleObservation>)
            {
                // Angle, Heading and Yaw formatters take only the first item's format; no unit is
                // looked up for them.
                return AngleFormatter.CreateFormatter(config.Items.First().Format);
            }
            else if (provider is QueryDataSourceProvider<HeadingObservation>)
            {
                return HeadingFormatter.CreateFormatter(config.Items.First().Format);
            }
            else if (provider is QueryDataSourceProvider<PitchRollObservation>)
            {
                // Multi-component kinds such as pitch/roll receive the whole Items collection
                // instead of only its first entry.
                return PitchRollFormatter.CreateFormatter(config.Items);
            }
            else if (provider is QueryDataSourceProvider<ElevationObservation>)
            {
                var formattableItem = config.Items.First();
                // Elevation is the only branch in this method that also forwards the item's
                // Multiplier, alongside the resolved length unit and the format.
                return ElevationFormatter.CreateFormatter(LengthUnits.Units.FirstOrDefault(s => s.Code == formattableItem.SelectedUnit), formattableItem.Format, formattableItem.Multiplier);
            }
            else if (provider is QueryDataSourceProvider<HeaveObservation>)
            {
                var formattableItem = config.Items.First();
                // Heave resolves its unit from the same LengthUnits table as Distance and
                // Elevation, but passes no multiplier.
                return HeaveFormatter.CreateFormatter(LengthUnits.Units.FirstOrDefault(s => s.Code == formattableItem.SelectedUnit), formattableItem.Format);
            }
            else if (provider is QueryDataSourceProvider<SurgeSwayObservation>)
            {
                return SurgeSwayFormatter.CreateFormatter(config.Items);
            }
            else if (provider is QueryDataSourceProvider<YawObservation>)
            {
                return YawFormatter.CreateFormatter(config.Items.First().Format);
            }
            else if (provider is QueryDataSourceProvider<VelocityHorizontalObservation>)
            {
                return VelocityHorizontalFormatter.CreateFormatter(config.Items);
            }
            else if (provider is QueryDataSourceProvider<VelocityVerticalObservation>)
            {
                var formattableItem = config.Items.First();
                // Vertical velocity resolves its unit from the SpeedUnits table by Code, with null
                // passed on when the code is unknown.
                return VelocityVerticalFormatter.CreateFormatter(SpeedUnits.Units.FirstOrDefault(s => s.Code == formattableItem.SelectedUnit), formattableItem.Format);
            }
            else if (provider is QueryDataSourceProvider<SpeedObservation>)
            {
                var formattableItem = config.Items.First();
                // Speed, unlike the other unit-bearing kinds, passes the raw SelectedUnit code
                // rather than a unit object looked up from a units table.
                return SpeedFormatter.CreateFormatter(formattableItem.SelectedUnit, formattableItem.Format);
            }
            else if (provider is QueryDataSourceProvider<ForceObservation>)
            {
                var formattableItem = config.Items.First();
                // Force, pressure, temperature, torque, density and conductivity follow the same
                // pattern, each with its own units table keyed by Code; an unmatched code gives a
                // null unit.
                return ForceFormatter.CreateFormatter(ForceUnits.Units.FirstOrDefault(s => s.Code == formattableItem.SelectedUnit), formattableItem.Format);
            }
            else if (provider is QueryDataSourceProvider<PressureObservation>)
            {
                var formattableItem = config.Items.First();
                return PressureFormatter.CreateFormatter(PressureUnits.Units.FirstOrDefault(s => s.Code == formattableItem.SelectedUnit), formattableItem.Format);
            }
            else if (provider is QueryDataSourceProvider<TemperatureObservation>)
            {
                var formattableItem = config.Items.First();
                return TemperatureFormatter.CreateFormatter(TemperatureUnits.Units.FirstOrDefault(s => s.Code == formattableItem.SelectedUnit), formattableItem.Format);
            }
            else if (provider is QueryDataSourceProvider<TotalStationObservation>)
            {
                // TotalStation, Usbl, RelativePosition, LeverArm and the linear and angular motion
                // kinds all receive the whole Items collection, like pitch/roll.
                return TotalStationFormatter.CreateFormatter(config.Items);
            }
            else if (provider is QueryDataSourceProvider<UsblObservation>)
            {
                return UsblFormatter.CreateFormatter(config.Items);
            }
            else if (provider is QueryDataSourceProvider<DoubleObservation>)
            {
                // Double, Integer and Boolean formatters are built from the first item's format
                // string alone.
                return DoubleFormatter.CreateFormatter(config.Items.First().Format);
            }
            else if (provider is QueryDataSourceProvider<IntegerObservation>)
            {
                return IntegerFormatter.CreateFormatter(config.Items.First().Format);
            }
            else if (provider is QueryDataSourceProvider<RelativePositionObservation>)
            {
                return RelativePositionFormatter.CreateFormatter(config.Items);
            }
            else if (provider is QueryDataSourceProvider<TorqueObservation>)
            {
                var formattableItem = config.Items.First();
                return TorqueFormatter.CreateFormatter(TorqueUnits.Units.FirstOrDefault(s => s.Code == formattableItem.SelectedUnit), formattableItem.Format);
            }
            else if (provider is QueryDataSourceProvider<BooleanObservation>)
            {
                return BooleanFormatter.CreateFormatter(config.Items.First().Format);
            }
            else if (provider is QueryDataSourceProvider<LinearVelocityObservation>)
            {
                return LinearVelocityFormatter.CreateFormatter(config.Items);
            }
            else if (provider is QueryDataSourceProvider<LinearAccelerationObservation>)
            {
                return LinearAccelerationFormatter.CreateFormatter(config.Items);
            }
            else if (provider is QueryDataSourceProvider<AngularVelocityObservation>)
            {
                return AngularVelocityFormatter.CreateFormatter(config.Items);
            }
            else if (provider is QueryDataSourceProvider<AngularAccelerationObservation>)
            {
                return AngularAccelerationFormatter.CreateFormatter(config.Items);
            }
            else if (provider is QueryDataSourceProvider<LeverArmObservation>)
            {
                return LeverArmFormatter.CreateFormatter(config.Items);
            }
            else if (provider is QueryDataSourceProvider<DensityObservation>)
            {
                var formattableItem = config.Items.First();
                return DensityObservationFormatter.CreateFormatter(DensityUnits.Units.FirstOrDefault(s => s.Code == formattableItem.SelectedUnit), formattableItem.Format);
            }
            else if (provider is QueryDataSourceProvider<ConductivityObservation>)
            {
                var formattableItem = config.Items.First();
                return ConductivityFormatter.CreateFormatter(ConductivityUnits.Units.FirstOrDefault(s => s.Code == formattableItem.SelectedUnit), formattableItem.Format);
            }
            else if (provider is QueryDataSourceProvider<StringObservation>)
            {
                var formattableItem = config.Items.First();
                // The string formatter is built with no unit or format taken from the config.
                return StringObservationFormatter.CreateFormatter();
            }
            else if (provider is QueryDataSourceProvider<TimeSpanObservation>)
            {
                var formattableItem = config.Items.First();
                // TimeSpan output is configured only by the first item's format; no unit table is
                // involved.
                return TimeSpanObservationFormatter.CreateFormatter(formattableItem.Format);
            }
            else if (provider is QueryDataSourceProvider<DistanceAngleObservation>)
            {
                // DistanceAngle receives the whole Items collection, like the other multi-part
                // kinds.
                return DistanceAngleObservationFormatter.CreateFormatter(config.Items);
            }
            else
            {
                // Reached for a null provider or any type without a branch above. Geographic2D and
                // Event are tested first here, but the set of observation types is the same as in
                // both Create overloads.
                throw new NotImplementedException();
            }
        }
    }
}
