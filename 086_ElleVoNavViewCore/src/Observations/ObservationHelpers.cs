/*
 * Builds and publishes typed observations from parsed field definitions, and discovers the
 * observation types and data-source trees they go into. Setup runs in two steps:
 * GetDataSourcesFromFieldDefinitions maps each new data source to the ordered field-definition Ids
 * it consumes, and PublishCustomData later uses that map to resolve incoming fields by Id. The
 * array overload of PublishObservationFromFieldDefinition dispatches either to the single-field
 * overload or to a per-type builder that combines several fields into one observation. Each
 * builder publishes through FieldPublisher<T>, so a data source must be typed for exactly the
 * observation it receives. The reflection and tree helpers support listing observation types and
 * building selectable source menus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using Caliburn.Micro;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Stateless extension and helper methods; nothing is cached, so each call rescans, rebuilds or
    /// re-creates what it needs.
    /// </summary>
    public static class ObservationHelpers
    {
        /// <summary>
        /// Reads the PropertyType of the type's ObservationPrimaryPropertyTypeAttribute through the
        /// GetAttributeValue extension; GetOutputPropertyType treats a null result as "no
        /// attribute" and falls back to its own table.
        /// </summary>
        public static Type GetPrimaryPropertyType(this Type observationType)
        {
            return observationType.GetAttributeValue<ObservationPrimaryPropertyTypeAttribute, Type>(s => s.PropertyType);
        }

        /// <summary>
        /// With no attribute filter the lazy reflection query is returned as is; with one, the
        /// matching types are copied into a new list.
        /// </summary>
        public static IEnumerable<Type> GetObservationTypes(Type attribute = null)
        {
            // Only the assembly that declares Observation is scanned, so observation types
            // declared in other assemblies are never found.
            var types = FindDerivedTypes(Assembly.GetAssembly(typeof (Observation)), typeof (Observation));

            if (attribute == null)
            {
                return types;
            }

            var results = new List<Type>();
            foreach (var t in types)
            {
                // HasAttribute is an extension; only types for which it reports the given
                // attribute type are kept.
                if (t.HasAttribute(attribute))
                {
                    results.Add(t);
                }
            }

            return results;
        }

        /// <summary>
        /// IsAssignableFrom also accepts baseType itself and any abstract subclasses, so
        /// Observation is part of the result.
        /// </summary>
        static IEnumerable<Type> FindDerivedTypes(Assembly assembly, Type baseType)
        {
            return assembly.GetTypes().Where(t => baseType.IsAssignableFrom(t));
        }

        /// <summary>
        /// Keeps only direct children whose All sequence has at least one entry matching the
        /// predicate, so a child is kept when something in its own subtree matches even if the
        /// child itself does not.
        /// </summary>
        public static IEnumerable<DataSource> GetChildren(DataSource dataSource, Func<DataSource, bool> predicate)
        {
            return dataSource.Children.Where(ds => ds.All.Any(predicate));
        }

        /// <summary>
        /// Builds the ObservationSource tree depth first: children are filtered by
        /// selectionPredicate through GetChildren and built recursively before the parent item,
        /// while selectablePredicate only sets IsSelectable and never prunes. For example, a root
        /// with children A and B, where only B's subtree matches, yields a root item holding one
        /// child item for B. Every item shares the same command, and each passes its own data
        /// source as the parameter.
        /// </summary>
        public static ObservationSource CreateItem(DataSource dataSource, Func<DataSource, bool> selectionPredicate, Func<DataSource, bool> selectablePredicate, ICommand command)
        {
            // Recursive function to create each item
            var children = GetChildren(dataSource, selectionPredicate).Select(i => CreateItem(i, selectionPredicate, selectablePredicate, command)).ToList();
            var name = dataSource.Name;

            // The data source itself, not its name, is the command parameter, so a handler
            // receives the object it should act on.
            var item = new ObservationSource
            {
                Name = name,
                Children = children,
                IsSelectable = selectablePredicate(dataSource),
                Command = command,
                CommandParameter = dataSource
            };

            return item;
        }

        /// <summary>
        /// Walks the Parent chain upward starting from itemToTest itself, so the result is true
        /// when the item is the branch parent or any descendant of it, and false once the root's
        /// null Parent is reached.
        /// </summary>
        public static bool IsOnBranch(DataSource itemToTest, DataSource branchParent)
        {
            for (var ds = itemToTest; ds != null; ds = ds.Parent)
                if (ds == branchParent)
                    return true;

            return false;
        }

        /// <summary>
        /// Generic holder so the call sites can name the concrete observation type that the data
        /// source must carry.
        /// </summary>
        public static class FieldPublisher<T> where T : Observation
        {
            /// <summary>
            /// The data source must be a DataSource&lt;T&gt; for this exact T; for any other source
            /// the as-cast yields null and the Publish call throws NullReferenceException.
            /// </summary>
            public static void Publish(T observation, DataSource dataSource)
            {
                (dataSource as DataSource<T>).Publish(observation);
            }
        }

        /// <summary>
        /// Maps a single field's type to the observation type that one field can produce on its
        /// own; null means the field gets no standalone data source, and AddDataSourceToDictionary
        /// skips it.
        /// </summary>
        public static Type GetObservationTypeFromFieldType(this FieldType ft)
        {
            switch (ft)
            {
                // None and Unknown carry no usable value, so they map to no observation.
                case FieldType.None:
                case FieldType.Unknown:
                    return null;

                case FieldType.TimeInterval:
                    return typeof(TimeSpanObservation);
                case FieldType.TimeAbsolute:
                // Time-of-day and date fields share DateTimeObservation; the single-field
                // publisher accepts either when the value is a DateTime.
                case FieldType.DateAbsolute:
                    return typeof(DateTimeObservation);

                case FieldType.Comment:
                // Comment, line content, quality code and plain string fields all become
                // StringObservation, matching the string branch of the single-field publisher.
                case FieldType.LineContent:
                case FieldType.QualityCode:
                case FieldType.String:
                    return typeof(StringObservation);

                case FieldType.Double:
                    return typeof(DoubleObservation);
                case FieldType.Integer:
                    return typeof(IntegerObservation);
                case FieldType.Heave:
                    return typeof(HeaveObservation);

                case FieldType.Angle:
                    return typeof(AngleObservation);

                case FieldType.WaterDepth:
                // Water depth and elevation both map to ElevationObservation; the publisher passes
                // the depth through Inverse() before building it.
                case FieldType.Elevation:
                    return typeof(ElevationObservation);

                case FieldType.Distance:
                    return typeof(DistanceObservation);

                // These are components of composite observations (position, attitude, motion
                // vectors and position sigmas) built from several fields at once, so none of them
                // gets a standalone source.
                case FieldType.CoordinateX:
                case FieldType.CoordinateY:
                case FieldType.Pitch:
                case FieldType.Roll:
                case FieldType.Latitude:
                case FieldType.Longitude:
                case FieldType.LinearAccelerationX:
                case FieldType.LinearAccelerationY:
                case FieldType.LinearAccelerationZ:
                case FieldType.AngularAccelerationX:
                case FieldType.AngularAccelerationY:
                case FieldType.AngularAccelerationZ:
                case FieldType.AngularVelocityX:
                case FieldType.AngularVelocityY:
                case FieldType.AngularVelocityZ:
                case FieldType.LinearVelocityX:
                case FieldType.LinearVelocityY:
                case FieldType.LinearVelocityZ:
                case FieldType.LatitudeSigma:
                case FieldType.LongitudeSigma:
                    return null;

                case FieldType.Force:
                    return typeof(ForceObservation);

                case FieldType.Heading:
                    return typeof(HeadingObservation);

                case FieldType.Pressure:
                    return typeof(PressureObservation);

                case FieldType.SoundSpeed:
                // Sound speed shares SpeedObservation with ordinary speed.
                case FieldType.Speed:
                    return typeof(SpeedObservation);

                case FieldType.Boolean:
                    return typeof(BooleanObservation);

                case FieldType.Density:
                    return typeof (DensityObservation);
                case FieldType.Conductivity:
                    return typeof (ConductivityObservation);
                case FieldType.Temperature:
                    return typeof (TemperatureObservation);

                // Although placed before the last group, default is taken only for values listed
                // nowhere in this switch; a new FieldType must be added here or it throws
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException("ft", ft, null);
                // Surge/sway, USBL components and video link also map to null; the first five are
                // combined by SurgeSwayFromFieldDefinition and UsblFromFieldDefinition instead.
                case FieldType.Surge:
                case FieldType.Sway:
                case FieldType.UsblX:
                case FieldType.UsblY:
                case FieldType.UsblZ:
                case FieldType.VideoLink:
                    return null;
            }
        }

        /// <summary>
        /// For each mapped data source, looks up the current field values by their stored Ids,
        /// publishes one observation per source, and collects the tagged results into a single
        /// CompoundObservation published on compoundDs.
        /// </summary>
        public static void PublishCustomData(TimeSpan systemTime, List<FieldDefinition> data, DataSource parentDataSource, Dictionary<DataSource, List<Guid>> dataSourceDictionary, DataSource<CompoundObservation> compoundDs)
        {
            // Keyed by field tag; holds the first observation published for each distinct
            // non-blank tag.
            var tagObsDict = new Dictionary<string, object>();

            foreach (var keyPair in dataSourceDictionary)
            {
                // The dictionary key is matched by Id against the parent's current children, so
                // sources that are no longer children are skipped instead of published.
                var ds = parentDataSource.Children.FirstOrDefault(s => s.Id == keyPair.Key.Id);
                if (ds == null)
                {
                    continue;
                }
                // Keeps the stored Id order, which the multi-field builders rely on only through
                // FieldType lookups; Ids with no matching field in this batch become null entries.
                var fds = keyPair.Value.Select(item => data.FirstOrDefault(s => s.Id == item)).ToArray();
                // A source is skipped only when none of its fields arrived; a partial set still
                // goes to the builders.
                if (!fds.All(i => i == null))
                {
                    // The tag comes from the first mapped field only, and is null when that field
                    // is absent from this batch.
                    var tag = fds.FirstOrDefault()?.Tag;
                    var observation = PublishObservationFromFieldDefinition(systemTime, ds.ObservationType, fds, ds);

                    // Blank tags and failed builds are left out, and a repeated tag keeps its
                    // first observation, so later sources sharing that tag still publish on their
                    // own but are not added to the compound.
                    if (!string.IsNullOrWhiteSpace(tag) && !tagObsDict.ContainsKey(tag) && observation != null)
                    {
                        tagObsDict.Add(tag, observation);
                    }
                }
            }

            // The compound is published only when at least one tagged observation was collected,
            // so an untagged batch produces no CompoundObservation.
            if (tagObsDict.Keys.Any())
            {
                compoundDs.Publish(new CompoundObservation(systemTime, tagObsDict));
            }
        }

        /// <summary>
        /// Builds, publishes and returns one observation from a single field, chosen by FieldType
        /// and then by the runtime type of Value; if the value's type does not match its field
        /// type, nothing is published and null is returned.
        /// </summary>
        public static Observation PublishObservationFromFieldDefinition(TimeSpan systemTime, FieldDefinition fd, DataSource ds)
        {
            // Angle sigmas are read as degrees; for example Sigma 0.5 becomes
            // Angle.FromDegrees(0.5) whatever unit the value uses.
            if (fd.FieldType == FieldType.Angle)
            {
                // For angles literal value is degrees
                if (fd.Value is Angle)
                {
                    var angleObs = new AngleObservation(systemTime, (Angle)fd.Value, Angle.FromDegrees(fd.Sigma)) {Tag = fd.Tag};
                    FieldPublisher<AngleObservation>.Publish(angleObs, ds);
                    return angleObs;
                }
            }
            else if (fd.FieldType == FieldType.WaterDepth)
            {
                if (fd.Value is Length)
                {
                    // The depth value is passed through Inverse() to become the elevation, while
                    // the sigma keeps the depth's units and is not inverted.
                    var depthObs = new ElevationObservation(systemTime, ((Length) fd.Value).Inverse(), new Length(fd.Sigma, ((Length)fd.Value).Units)) { Tag = fd.Tag };
                    FieldPublisher<ElevationObservation>.Publish(depthObs, ds);
                    return depthObs;
                }
            }
            else if (fd.FieldType == FieldType.Elevation)
            {
                if (fd.Value is Length)
                {
                    // Length-based sigmas use the value's own units; for example a value in feet
                    // with Sigma 0.2 gives a sigma of 0.2 feet.
                    var elevationObs = new ElevationObservation(systemTime, (Length) fd.Value, new Length(fd.Sigma, ((Length)fd.Value).Units)) { Tag = fd.Tag };
                    FieldPublisher<ElevationObservation>.Publish(elevationObs, ds);
                    return elevationObs;
                }
            }
            else if (fd.FieldType == FieldType.Heave)
            {
                if (fd.Value is Length)
                {
                    var heaveObs = new HeaveObservation(systemTime, (Length) fd.Value, new Length(fd.Sigma, ((Length)fd.Value).Units)) { Tag = fd.Tag };
                    FieldPublisher<HeaveObservation>.Publish(heaveObs, ds);
                    return heaveObs;
                }
            }
            else if (fd.FieldType == FieldType.Distance)
            {
                if (fd.Value is Length)
                {
                    var distanceObs = new DistanceObservation(systemTime, (Length) fd.Value, new Length(fd.Sigma, ((Length)fd.Value).Units)) { Tag = fd.Tag };
                    FieldPublisher<DistanceObservation>.Publish(distanceObs, ds);
                    return distanceObs;
                }
            }
            else if (fd.FieldType == FieldType.Force)
            {
                if (fd.Value is Force)
                {
                    // Force, pressure, density and the length types below all follow the same
                    // pattern: Sigma is read in the units of the value itself.
                    var forceObs = new ForceObservation(systemTime, (Force) fd.Value, new Force(fd.Sigma, ((Force)fd.Value).Units)) { Tag = fd.Tag };
                    FieldPublisher<ForceObservation>.Publish(forceObs, ds);
                    return forceObs;
                }
            }
            else if (fd.FieldType == FieldType.Heading)
            {
                if (fd.Value is Angle)
                {
                    var headingObs = new HeadingObservation(systemTime, (Angle) fd.Value, Angle.FromDegrees(fd.Sigma)) { Tag = fd.Tag };
                    FieldPublisher<HeadingObservation>.Publish(headingObs, ds);
                    return headingObs;
                }
            }
            else if (fd.FieldType == FieldType.Pressure)
            {
                if (fd.Value is Pressure)
                {
                    var prssure = new PressureObservation(systemTime, (Pressure)fd.Value, new Pressure(fd.Sigma, ((Pressure)fd.Value).Units)) { Tag = fd.Tag };
                    FieldPublisher<PressureObservation>.Publish(prssure, ds);
                    return prssure;
                }
            }
            else if (fd.FieldType == FieldType.Density)
            {
                if (fd.Value is Density)
                {
                    var density = new DensityObservation(systemTime, (Density)fd.Value, new Density(fd.Sigma, ((Density)fd.Value).Units)) { Tag = fd.Tag };
                    FieldPublisher<DensityObservation>.Publish(density, ds);
                    return density;
                }
            }
            else if (fd.FieldType == FieldType.Conductivity)
            {
                if (fd.Value is Conductivity)
                {
                    // Conductivity and temperature observations are built without a sigma, so
                    // Sigma is ignored for these fields.
                    var conductivity = new ConductivityObservation(systemTime, (Conductivity)fd.Value) { Tag = fd.Tag };
                    FieldPublisher<ConductivityObservation>.Publish(conductivity, ds);
                    return conductivity;
                }
            }
            else if (fd.FieldType == FieldType.Temperature)
            {
                if (fd.Value is Temperature)
                {
                    var temperature = new TemperatureObservation(systemTime, (Temperature)fd.Value) { Tag = fd.Tag };
                    FieldPublisher<TemperatureObservation>.Publish(temperature, ds);
                    return temperature;
                }
            }
            else if ((fd.FieldType == FieldType.Speed) || (fd.FieldType == FieldType.SoundSpeed))
            {
                // The whole ElleVo speed type is named here. The choice between speed and
                // velocity is left to PublishSpeedData.
                if (fd.Value is ElleVo.Common.Units.Speed)
                {
                    // Both Speed and SoundSpeed go to PublishSpeedData, which decides by the data
                    // source's type.
                    return PublishSpeedData(systemTime, fd, ds);
                }
            }
            else if (fd.FieldType == FieldType.TimeInterval)
            {
                // Time intervals, dates, booleans, numbers and strings carry no sigma; only the
                // value and tag are used.
                if (fd.Value is TimeSpan)
                {
                    var timeSpanObs = new TimeSpanObservation(systemTime, (TimeSpan) fd.Value) { Tag = fd.Tag };
                    FieldPublisher<TimeSpanObservation>.Publish(timeSpanObs, ds);
                    return timeSpanObs;
                }
            }
            else if (fd.FieldType == FieldType.DateAbsolute || fd.FieldType == FieldType.TimeAbsolute)
            {
                if (fd.Value is DateTime)
                {
                    var dateTimeObs = new DateTimeObservation(systemTime, (DateTime) fd.Value) { Tag = fd.Tag };
                    FieldPublisher<DateTimeObservation>.Publish(dateTimeObs, ds);
                    return dateTimeObs;
                }
            }
            else if (fd.FieldType == FieldType.Boolean)
            {
                if (fd.Value is bool)
                {
                    var boolObs = new BooleanObservation(systemTime, (bool) fd.Value) { Tag = fd.Tag };
                    FieldPublisher<BooleanObservation>.Publish(boolObs, ds);
                    return boolObs;
                }
            }
            else if (fd.FieldType == FieldType.Double)
            {
                if (fd.Value is double)
                {
                    var doubleObs = new DoubleObservation(systemTime, (double) fd.Value) { Tag = fd.Tag };
                    FieldPublisher<DoubleObservation>.Publish(doubleObs, ds);
                    return doubleObs;
                }
            }
            else if (fd.FieldType == FieldType.Integer)
            {
                // Only a boxed int passes this check; a boxed long or other integer type falls
                // through to null.
                if (fd.Value is int)
                {
                    var intObs = new IntegerObservation(systemTime, (int) fd.Value) { Tag = fd.Tag};
                    FieldPublisher<IntegerObservation>.Publish(intObs, ds);
                    return intObs;
                }
            }
            else if (fd.FieldType == FieldType.Comment || fd.FieldType == FieldType.String || fd.FieldType == FieldType.QualityCode || fd.FieldType == FieldType.LineContent)
            {
                if (fd.Value is string)
                {
                    var strObs = new StringObservation(systemTime, (string) fd.Value) { Tag = fd.Tag };
                    FieldPublisher<StringObservation>.Publish(strObs, ds);
                    return strObs;
                }
            }
            // Reached for field types without a branch here (such as composite components) and for
            // values of the wrong runtime type.
            return null;
        }

        /// <summary>
        /// Chooses the observation by the data source's runtime type, so one Speed field can feed
        /// either a SpeedObservation source or a VelocityHorizontalObservation source; any other
        /// source type gets null and nothing is published.
        /// </summary>
        static Observation PublishSpeedData(TimeSpan systemTime, FieldDefinition fd, DataSource ds)
        {
            if (ds is DataSource<SpeedObservation>)
            {
                // The speed sigma uses the value's own units, like the length-based branches.
                var speedObs = new SpeedObservation(systemTime, (Speed)fd.Value, new Speed(fd.Sigma, ((Speed)fd.Value).Units)) { Tag = fd.Tag };
                FieldPublisher<SpeedObservation>.Publish(speedObs, ds);
                return speedObs;
            }
            else if (ds is DataSource< VelocityHorizontalObservation >)
            {
                // Built in the World frame with Speed.Zero as the first speed argument and the
                // field's speed as the second; no sigma is passed.
                var speedObs = new VelocityHorizontalObservation(systemTime, ReferenceFrame.World, Speed.Zero, (Speed)fd.Value) { Tag = fd.Tag };
                FieldPublisher<VelocityHorizontalObservation>.Publish(speedObs, ds);
                return speedObs;
            }
            return null;
        }

        /// <summary>
        /// Lazy iterator: nothing runs until enumerated. Composite types yield one name per
        /// component in a fixed order; for example LinearVelocityObservation yields
        /// LinearVelocityX, LinearVelocityY and LinearVelocityZ.
        /// </summary>
        public static IEnumerable<string> GetOutputPropertyNames(this Type observationType)
        {
            if (observationType == typeof(PitchRollObservation))
            {
                yield return "Pitch";
                yield return "Roll";
            }
            else if (observationType == typeof(LinearVelocityObservation))
            {
                yield return "LinearVelocityX";
                yield return "LinearVelocityY";
                yield return "LinearVelocityZ";
            }
            else if (observationType == typeof(LinearAccelerationObservation))
            {
                yield return "LinearAccelerationX";
                yield return "LinearAccelerationY";
                yield return "LinearAccelerationZ";
            }
            else if (observationType == typeof(AngularVelocityObservation))
            {
                yield return "AngularVelocityX";
                yield return "AngularVelocityY";
                yield return "AngularVelocityZ";
            }
            else if (observationType == typeof(AngularAccelerationObservation))
            {
                yield return "AngularAccelerationX";
                yield return "AngularAccelerationY";
                yield return "AngularAccelerationZ";
            }
            else if (observationType == typeof(SurgeSwayObservation))
            {
                yield return "Surge";
                yield return "Sway";
            }
            else if (observationType == typeof(VelocityHorizontalObservation))
            {
                yield return "VelocityX";
                yield return "VelocityY";
            }
            else if (observationType == typeof(UsblObservation))
            {
                yield return "XValue";
                yield return "YValue";
                yield return "ZValue";
            }
            else if (observationType == typeof(Geographic2DObservation))
            {
                yield return "Latitude";
                yield return "Longitude";
            }
            else
            {
                // Any other type yields its name with every "Observation" removed; for example
                // DoubleObservation gives "Double".
                yield return observationType.Name.Replace("Observation", "");
            }
        }

        /// <summary>
        /// The primary-property attribute takes precedence; the table below is used only when it
        /// yields null, and every component of each listed composite type shares the one unit type
        /// returned.
        /// </summary>
        public static Type GetOutputPropertyType(this Type observationType)
        {
            var cp = observationType.GetPrimaryPropertyType();
            if (cp != null)
                return cp;

            // These branches pair with GetOutputPropertyNames: for example PitchRollObservation
            // yields two names, both of type Angle.
            if (observationType == typeof(PitchRollObservation))
            {
                return typeof(Angle);
            }
            if (observationType == typeof(LinearVelocityObservation))
            {
                return typeof(Speed);
            }
            if (observationType == typeof(LinearAccelerationObservation))
            {
                return typeof(LinearAcceleration);
            }
            if (observationType == typeof(AngularVelocityObservation))
            {
                return typeof(AngularVelocity);
            }
            if (observationType == typeof(AngularAccelerationObservation))
            {
                return typeof(AngularAcceleration);
            }
            if (observationType == typeof(SurgeSwayObservation))
            {
                return typeof(Length);
            }
            if (observationType == typeof(VelocityHorizontalObservation))
            {
                return typeof(Speed);
            }
            if (observationType == typeof(UsblObservation))
            {
                return typeof(Length);
            }
            if (observationType == typeof(Geographic2DObservation))
            {
                return typeof(Angle);
            }

            // Types with no attribute and no entry here give null.
            return null;
        }

        /// <summary>
        /// Entry point used by PublishCustomData; the order of checks matters.
        /// VelocityHorizontalObservation is tested first, so a single Speed field mapped to a
        /// velocity source still builds a velocity, not a SpeedObservation. Any other one-field
        /// array goes to the single-field overload, and larger arrays go to the composite builder
        /// for the type; unknown types throw NotImplementedException.
        /// </summary>
        public static Observation PublishObservationFromFieldDefinition(TimeSpan systemTime, Type observationType, FieldDefinition[] fieldDefinitions, DataSource ds)
        {
            if (observationType == typeof(VelocityHorizontalObservation))
            {
                return VelocityHorizontalFromFieldDefinition(systemTime, fieldDefinitions, ds);
            }
            // Only element 0 is used here, so a one-entry array holding null throws when the
            // single-field overload reads FieldType.
            if (fieldDefinitions.Length == 1)
            {
                return PublishObservationFromFieldDefinition(systemTime, fieldDefinitions[0], ds);
            }
            if (observationType == typeof(Geographic2DObservation))
            {
                return Geo2DObsFromFieldDefinition(systemTime, fieldDefinitions, ds);
            }
            if (observationType == typeof(PitchRollObservation))
            {
                return PitchRollFromFieldDefinition(systemTime, fieldDefinitions, ds);
            }
            if (observationType == typeof(LinearVelocityObservation))
            {
                return LinearVelocityFromFieldDefinition(systemTime, fieldDefinitions, ds);
            }
            if (observationType == typeof(LinearAccelerationObservation))
            {
                return LinearAccelerationFromFieldDefinition(systemTime, fieldDefinitions, ds);
            }
            if (observationType == typeof(AngularVelocityObservation))
            {
                return AngularVelocityFromFieldDefinition(systemTime, fieldDefinitions, ds);
            }
            if (observationType == typeof(AngularAccelerationObservation))
            {
                return AngularAccelerationFromFieldDefinition(systemTime, fieldDefinitions, ds);
            }
            if (observationType == typeof(SurgeSwayObservation))
            {
                return SurgeSwayFromFieldDefinition(systemTime, fieldDefinitions, ds);
            }
            if (observationType == typeof(UsblObservation))
            {
                return UsblFromFieldDefinition(systemTime, fieldDefinitions, ds);
            }
            throw new NotImplementedException("This observation type is not implemented for creation from field definitions");
        }

        /// <summary>
        /// Needs at least two fields. Tries latitude/longitude first, then projected X/Y; returns
        /// null, publishing nothing, if neither pair is complete.
        /// </summary>
        public static Observation Geo2DObsFromFieldDefinition(TimeSpan systemTime, FieldDefinition[] fieldDefinitions, DataSource ds)
        {
            if (fieldDefinitions.Length < 2)
            {
                throw new InvalidOperationException("Items not available");
            }

            // The input CRS code is taken from the source only when it is a
            // Geographic2DDataSource; otherwise 0 is passed.
            var inputEpsg = ((ds as Geographic2DDataSource)?.InputGeog2DCrsCode) ?? 0;

            var lat = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.Latitude);
            if (lat != null)
            {
                var lon = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.Longitude);

                if (lon != null)
                {
                    // A dedicated sigma field wins; otherwise each coordinate's own Sigma is read
                    // as metres, for example lat.Sigma 1.5 gives Length.FromMetres(1.5).
                    var sigLat = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.LatitudeSigma);
                    var sigLon = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.LongitudeSigma);

                    // The values are cast directly to Latitude, Longitude and Length, so a value
                    // of another type throws InvalidCastException; the tag comes from the latitude
                    // field.
                    var obs = new Geographic2DObservation(systemTime, new Geographic2D((Latitude) lat.Value, (Longitude) lon.Value, inputEpsg),
                        sigLat != null ? (Length) sigLat.Value : Length.FromMetres(lat.Sigma),
                        sigLon != null ? (Length) sigLon.Value : Length.FromMetres(lon.Sigma))
                        { Tag = lat.Tag };

                    FieldPublisher<Geographic2DObservation>.Publish(obs, ds);
                    return obs;
                }
            }

            // Projected branch: LatitudeSigma and LongitudeSigma fields in the array are not read
            // here; each coordinate's Sigma is used in that coordinate's units.
            var coordX = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.CoordinateX);
            if (coordX != null)
            {
                var coordY = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.CoordinateY);

                if (coordY != null)
                {
                    var xValue = (Length) coordX.Value;
                    var yValue = (Length) coordY.Value;

                    // The projected pair is converted with ToGeographic2D before publishing, so
                    // the observation always carries geographic coordinates.
                    var p = new Projected2D(xValue, yValue);

                    var sigX = new Length(coordX.Sigma, xValue.Units);
                    var sigY = new Length(coordY.Sigma, yValue.Units);
                    var obs = new Geographic2DObservation(systemTime, p.ToGeographic2D(), sigX, sigY) { Tag = coordX.Tag };
                    FieldPublisher<Geographic2DObservation>.Publish(obs, ds);
                    return obs;
                }
            }

            return null;
        }

        /// <summary>
        /// Requires exactly two fields and throws otherwise; a missing Pitch or Roll field returns
        /// null instead of throwing.
        /// </summary>
        public static Observation PitchRollFromFieldDefinition(TimeSpan systemTime, FieldDefinition[] fieldDefinitions, DataSource ds)
        {
            if (fieldDefinitions.Length != 2)
            {
                throw new InvalidOperationException("Items not available");
            }

            var pitch = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.Pitch);
            if (pitch != null)
            {
                var roll = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.Roll);

                if (roll != null)
                {
                    // Pitch and roll sigmas are read as degrees, and the tag comes from the pitch
                    // field.
                    var tAngle = (Angle)pitch.Value;
                    var autoAngle = (Angle)roll.Value;

                    var vAngle = Angle.FromDegrees(pitch.Sigma);
                    var bAngle = Angle.FromDegrees(roll.Sigma);

                    var obs = new PitchRollObservation(systemTime, tAngle, autoAngle, vAngle, bAngle) { Tag = pitch.Tag };

                    FieldPublisher<PitchRollObservation>.Publish(obs, ds);
                    return obs;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses only the first Speed field and ignores the rest of the array; with no Speed field
        /// it returns null without publishing.
        /// </summary>
        public static Observation VelocityHorizontalFromFieldDefinition(TimeSpan systemTime, FieldDefinition[] fieldDefinitions, DataSource ds)
        {
            var speed = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.Speed);
            if (speed != null)
            {
                var sp = (Speed)speed.Value;
                var angle = ElleVo.Common.Units.Speed.Zero;

                // Same argument layout as PublishSpeedData: World frame, Speed.Zero first, the
                // field speed second, and no sigma.
                var obs = new VelocityHorizontalObservation(systemTime, ReferenceFrame.World, angle, sp) { Tag = speed.Tag };

                FieldPublisher<VelocityHorizontalObservation>.Publish(obs, ds);
                return obs;
            }

            return null;
        }

        /// <summary>
        /// Requires exactly three fields and throws otherwise, then finds the X, Y and Z components
        /// by FieldType, so their order in the array does not matter.
        /// </summary>
        public static Observation LinearVelocityFromFieldDefinition(TimeSpan systemTime, FieldDefinition[] fieldDefinitions, DataSource ds)
        {
            if (fieldDefinitions.Length != 3)
            {
                throw new InvalidOperationException("Items not available");
            }

            var surge = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.LinearVelocityX);
            var sway = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.LinearVelocityY);
            var heave = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.LinearVelocityZ);

            // Unlike the geographic and pitch/roll builders, a missing component throws here
            // instead of returning null.
            if (surge == null || sway == null || heave == null)
            {
                throw new ArgumentOutOfRangeException("Items not available");
            }

            var xComp = (Speed)surge.Value;
            var yComp = (Speed)sway.Value;
            var zComp = (Speed)heave.Value;

            // Each sigma's unit is parsed from that field's UnitName, not taken from the value, so
            // the UnitName must be parseable as a speed unit.
            var xCompSigma = new Speed(surge.Sigma, SpeedUnits.ParseSpeedUnit(surge.UnitName));
            var yCompSigma = new Speed(sway.Sigma, SpeedUnits.ParseSpeedUnit(sway.UnitName));
            var zCompSigma = new Speed(heave.Sigma, SpeedUnits.ParseSpeedUnit(heave.UnitName));

            // Built in the World frame; the tag comes from the X component.
            var obs = new LinearVelocityObservation(systemTime, ReferenceFrame.World, xComp, yComp, zComp, xCompSigma, yCompSigma, zCompSigma) { Tag = surge.Tag };

            FieldPublisher<LinearVelocityObservation>.Publish(obs, ds);
            return obs;
        }

        /// <summary>
        /// Same pattern as the linear-velocity builder, with sigma units parsed as
        /// linear-acceleration units from each field's UnitName.
        /// </summary>
        public static Observation LinearAccelerationFromFieldDefinition(TimeSpan systemTime, FieldDefinition[] fieldDefinitions, DataSource ds)
        {
            if (fieldDefinitions.Length != 3)
            {
                throw new InvalidOperationException("Items not available");
            }

            var surge = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.LinearAccelerationX);
            var sway = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.LinearAccelerationY);
            var heave = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.LinearAccelerationZ);

            if (surge == null || sway == null || heave == null)
            {
                throw new ArgumentOutOfRangeException("Items not available");
            }

            var xComp = (LinearAcceleration)surge.Value;
            var yComp = (LinearAcceleration)sway.Value;
            var zComp = (LinearAcceleration)heave.Value;

            var xCompSigma = new LinearAcceleration(surge.Sigma, LinearAccelerationUnits.ParseLinearAccelerationUnit(surge.UnitName));
            var yCompSigma = new LinearAcceleration(sway.Sigma, LinearAccelerationUnits.ParseLinearAccelerationUnit(sway.UnitName));
            var zCompSigma = new LinearAcceleration(heave.Sigma, LinearAccelerationUnits.ParseLinearAccelerationUnit(heave.UnitName));

            var obs = new LinearAccelerationObservation(systemTime, ReferenceFrame.World, xComp, yComp, zComp, xCompSigma, yCompSigma, zCompSigma) { Tag = surge.Tag };

            FieldPublisher<LinearAccelerationObservation>.Publish(obs, ds);
            return obs;
        }

        /// <summary>
        /// Same pattern again, with sigma units parsed as angular-velocity units.
        /// </summary>
        public static Observation AngularVelocityFromFieldDefinition(TimeSpan systemTime, FieldDefinition[] fieldDefinitions, DataSource ds)
        {
            if (fieldDefinitions.Length != 3)
            {
                throw new InvalidOperationException("Items not available");
            }

            var surge = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.AngularVelocityX);
            var sway = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.AngularVelocityY);
            var heave = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.AngularVelocityZ);

            if (surge == null || sway == null || heave == null)
            {
                throw new ArgumentOutOfRangeException("Items not available");
            }

            var xComp = (AngularVelocity)surge.Value;
            var yComp = (AngularVelocity)sway.Value;
            var zComp = (AngularVelocity)heave.Value;

            var xCompSigma = new AngularVelocity(surge.Sigma, AngularVelocityUnits.ParseAngularVelocityUnit(surge.UnitName));
            var yCompSigma = new AngularVelocity(sway.Sigma, AngularVelocityUnits.ParseAngularVelocityUnit(sway.UnitName));
            var zCompSigma = new AngularVelocity(heave.Sigma, AngularVelocityUnits.ParseAngularVelocityUnit(heave.UnitName));

            var obs = new AngularVelocityObservation(systemTime, ReferenceFrame.World, xComp, yComp, zComp, xCompSigma, yCompSigma, zCompSigma) { Tag = surge.Tag };

            FieldPublisher<AngularVelocityObservation>.Publish(obs, ds);
            return obs;
        }

        /// <summary>
        /// Same pattern again, with sigma units parsed as angular-acceleration units.
        /// </summary>
        public static Observation AngularAccelerationFromFieldDefinition(TimeSpan systemTime, FieldDefinition[] fieldDefinitions, DataSource ds)
        {
            if (fieldDefinitions.Length != 3)
            {
                throw new InvalidOperationException("Items not available");
            }

            var surge = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.AngularAccelerationX);
            var sway = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.AngularAccelerationY);
            var heave = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.AngularAccelerationZ);

            if (surge == null || sway == null || heave == null)
            {
                throw new ArgumentOutOfRangeException("Items not available");
            }

            var xComp = (AngularAcceleration)surge.Value;
            var yComp = (AngularAcceleration)sway.Value;
            var zComp = (AngularAcceleration)heave.Value;

            var xCompSigma = new AngularAcceleration(surge.Sigma, AngularAccelerationUnits.ParseAngularAccelerationUnit(surge.UnitName));
            var yCompSigma = new AngularAcceleration(sway.Sigma, AngularAccelerationUnits.ParseAngularAccelerationUnit(sway.UnitName));
            var zCompSigma = new AngularAcceleration(heave.Sigma, AngularAccelerationUnits.ParseAngularAccelerationUnit(heave.UnitName));

            var obs = new AngularAccelerationObservation(systemTime, ReferenceFrame.World, xComp, yComp, zComp, xCompSigma, yCompSigma, zCompSigma) { Tag = surge.Tag };

            FieldPublisher<AngularAccelerationObservation>.Publish(obs, ds);
            return obs;
        }

        /// <summary>
        /// Requires exactly two fields, both of them present, and builds the observation without
        /// any sigma.
        /// </summary>
        public static Observation SurgeSwayFromFieldDefinition(TimeSpan systemTime, FieldDefinition[] fieldDefinitions, DataSource ds)
        {
            if (fieldDefinitions.Length != 2)
            {
                throw new InvalidOperationException("Items not available");
            }

            var surge = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.Surge);
            var sway = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.Sway);

            if (surge == null || sway == null)
            {
                throw new ArgumentOutOfRangeException("Items not available");
            }

            var xComp = (Length)surge.Value;
            var yComp = (Length)sway.Value;

            var obs = new SurgeSwayObservation(systemTime, xComp, yComp) { Tag = surge.Tag };

            FieldPublisher<SurgeSwayObservation>.Publish(obs, ds);
            return obs;
        }

        /// <summary>
        /// Requires exactly three fields with all of X, Y and Z present; each value must be a
        /// Length.
        /// </summary>
        public static Observation UsblFromFieldDefinition(TimeSpan systemTime, FieldDefinition[] fieldDefinitions, DataSource ds)
        {
            if (fieldDefinitions.Length != 3)
            {
                throw new InvalidOperationException("Items not available");
            }

            var surge = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.UsblX);
            var sway = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.UsblY);
            var heave = fieldDefinitions.FirstOrDefault(s => s.FieldType == FieldType.UsblZ);

            if (surge == null || sway == null || heave == null)
            {
                throw new ArgumentOutOfRangeException("Items not available");
            }

            var xComp = (Length)surge.Value;
            var yComp = (Length)sway.Value;
            var zComp = (Length)heave.Value;

            // The fixed arguments "B00" and Length.FromMetres(2) are passed for every observation
            // built here; the field definitions do not supply them.
            var obs = new UsblObservation(systemTime, "B00", xComp, yComp, zComp, Length.FromMetres(2)) { Tag = surge.Tag };

            FieldPublisher<UsblObservation>.Publish(obs, ds);
            return obs;
        }

        /// <summary>
        /// Creates one data source of observationType per tag, each mapped to the field Ids for the
        /// listed types in their listed order. If any listed type has no field at all, the empty
        /// dictionary is returned.
        /// </summary>
        public static Dictionary<DataSource, List<Guid>> GetDataSourcesFromTypes(IEnumerable<FieldDefinition> fieldDefinitions, Type observationType, IUniqueName parentSource, params FieldType[] types)
        {
            var dataDict = new Dictionary<DataSource, List<Guid>>();
            var fdList = new List<List<FieldDefinition>>();
            // Stays true only if every listed type has exactly one field; then tags are not
            // compared at all.
            var isUnique = true;

            foreach (var fieldType in types)
            {
                var dfs = fieldDefinitions.Where(s => s.FieldType == fieldType).ToList();
                if (!dfs.Any())
                {
                    return dataDict;
                }

                if (dfs.Count > 1)
                {
                    isUnique = false;
                }

                fdList.Add(dfs);
            }

            if (isUnique)
            {
                // Single-set case: one source, tagged with the first listed type's field; for
                // example Pitch(tag A) and Roll(tag B) still pair into one source tagged A.
                var fd = fdList.First().First();
                var newDs = DataSourceFactory.CreateForObservationType(observationType, parentSource, fd.Tag);
                newDs.Tag = fd.Tag;

                var list = fdList.Select(s => s.First().Id).ToList();
                dataDict.Add(newDs, list);
                return dataDict;
            }

            // Multi-set case: for each distinct tag (by TagComparer) among the first type's
            // fields, the first field with that tag is taken from every list. For example Pitch A,
            // Roll A, Pitch B and Roll B give two sources, A and B. If Roll B were missing, First
            // would throw for tag B, the empty catch would swallow it, and only A would be
            // created.
            foreach (var fd in fdList.First().Distinct(new TagComparer()))
            {
                try
                {
                    var fds = fdList.Select(s => s.First(t => t.Tag == fd.Tag));
                    var newDs = DataSourceFactory.CreateForObservationType(observationType, parentSource, fd.Tag);
                    newDs.Tag = fd.Tag;
                    var list = fds.Select(s => s.Id).ToList();
                    dataDict.Add(newDs, list);
                }
                catch { }
            }
            return dataDict;
        }

        /// <summary>
        /// Like GetDataSourcesFromTypes, but always groups by tag and creates two sources per tag,
        /// one transformed and one input, both sharing the same Id list; a tag missing from any
        /// listed type is skipped through the empty catch.
        /// </summary>
        public static Dictionary<DataSource, List<Guid>> GetDataSourcesFromTypesGeo2D(IEnumerable<FieldDefinition> fieldDefinitions, IUniqueName parentSource, IHorizontalCrs inputCrs, params FieldType[] types)
        {
            var dataDict = new Dictionary<DataSource, List<Guid>>();
            var fdList = new List<List<FieldDefinition>>();

            foreach (var fieldType in types)
            {
                var dfs = fieldDefinitions.Where(s => s.FieldType == fieldType).ToList();
                if (!dfs.Any())
                {
                    return dataDict;
                }

                fdList.Add(dfs);
            }

            foreach (var fd in fdList.First().Distinct(new TagComparer()))
            {
                try
                {
                    var list = fdList.Select(s => s.First(t => t.Tag == fd.Tag)).Select(s => s.Id).ToList();
                    // The display name gets the tag in parentheses when the tag is not empty, for
                    // example "Geographic2DObservation(A)".
                    var nameString = typeof(Geographic2DObservation).Name;
                    if (!string.IsNullOrEmpty(fd.Tag))
                    {
                        nameString += $"({fd.Tag})";
                    }

                    // The CRS lookups are passed as lambdas, so the working CRS and the projected
                    // system matching inputCrs are looked up through them instead of being fixed
                    // here.
                    var g2DSrtdTfm = TransformedGeographic2DDataSource.Create(parentSource.Id, nameString, () => Geodesy.Instance.Working.SourceGeographic2DCrs, () => Geodesy.Instance.ProjectedSystems.FirstOrDefault(s => s.CrsCode == inputCrs.CrsCode), fd.Tag != null ? "(" + fd.Tag + ")" : string.Empty);

                    g2DSrtdTfm.Tag = fd.Tag;
                    var newDsIn = Geographic2DDataSource.Create(parentSource.Id, nameString + " Input", () => Geodesy.Instance.ProjectedSystems.FirstOrDefault(s => s.CrsCode == inputCrs.CrsCode), fd.Tag != null ? "(" + fd.Tag + ") Input" : string.Empty);
                    newDsIn.Tag = fd.Tag;

                    // Both sources map to the same Ids, so PublishCustomData builds and publishes
                    // a separate observation for each from the same fields.
                    dataDict.Add(g2DSrtdTfm, list);
                    dataDict.Add(newDsIn, list);
                }
                catch { }
            }
            return dataDict;
        }

        public static Dictionary<DataSource, List<Guid>> GetDataSourcesFromFieldDefinitions(IEnumerable<FieldDefinition> fieldDefinitions, IUniqueName source, IHorizontalCrs inputCrs)
        {
            // Order matters: composite groups are registered first, and the per-field pass at the
            // end skips any tag and type pair already present.
            var dataDict = new Dictionary<DataSource, List<Guid>>();

            // Handle a couple special cases
            // Geographic 2D
            foreach (var keyPair in GetDataSourcesFromTypesGeo2D(fieldDefinitions, source, inputCrs, FieldType.Latitude, FieldType.Longitude, FieldType.LatitudeSigma, FieldType.LongitudeSigma))
            {
                // The set with sigma fields is tried first, so a sigma-bearing tag is registered
                // with all four Ids.
                dataDict.Add(keyPair.Key, keyPair.Value);
            }

            // The plain latitude/longitude pass adds a source only when no key with the same Id is
            // already present.
            foreach (var keyPair in GetDataSourcesFromTypesGeo2D(fieldDefinitions, source, inputCrs, FieldType.Latitude, FieldType.Longitude))
            {
                if (!dataDict.Keys.Any(s => s.Id == keyPair.Key.Id))
                {
                    dataDict.Add(keyPair.Key, keyPair.Value);
                }
            }

            // The same two-pass scheme is applied to projected X/Y coordinates, with and without
            // the sigma fields.
            foreach (var keyPair in GetDataSourcesFromTypesGeo2D(fieldDefinitions, source, inputCrs, FieldType.CoordinateX, FieldType.CoordinateY, FieldType.LongitudeSigma, FieldType.LatitudeSigma))
            {
                dataDict.Add(keyPair.Key, keyPair.Value);
            }

            foreach (var keyPair in GetDataSourcesFromTypesGeo2D(fieldDefinitions, source, inputCrs, FieldType.CoordinateX, FieldType.CoordinateY))
            {
                if (!dataDict.Keys.Any(s => s.Id == keyPair.Key.Id))
                {
                    dataDict.Add(keyPair.Key, keyPair.Value);
                }
            }

            // The Pitch/Roll, linear velocity, linear acceleration, angular velocity and angular
            // acceleration groups are added next; Dictionary.Add throws if a key that compares
            // equal is already present.
            GetDataSourcesFromTypes(fieldDefinitions, typeof(PitchRollObservation), source, FieldType.Pitch, FieldType.Roll).ForEach((s) => { dataDict.Add(s.Key, s.Value); });

            GetDataSourcesFromTypes(fieldDefinitions, typeof(LinearVelocityObservation), source, FieldType.LinearVelocityX, FieldType.LinearVelocityY, FieldType.LinearVelocityZ).ForEach((s) => { dataDict.Add(s.Key, s.Value); });

            GetDataSourcesFromTypes(fieldDefinitions, typeof(LinearAccelerationObservation), source, FieldType.LinearAccelerationX, FieldType.LinearAccelerationY, FieldType.LinearAccelerationZ).ForEach((s) => { dataDict.Add(s.Key, s.Value); });

            GetDataSourcesFromTypes(fieldDefinitions, typeof(AngularVelocityObservation), source, FieldType.AngularVelocityX, FieldType.AngularVelocityY, FieldType.AngularVelocityZ).ForEach((s) => { dataDict.Add(s.Key, s.Value); });

            GetDataSourcesFromTypes(fieldDefinitions, typeof(AngularAccelerationObservation), source, FieldType.AngularAccelerationX, FieldType.AngularAccelerationY, FieldType.AngularAccelerationZ).ForEach((s) => { dataDict.Add(s.Key, s.Value); });

            // Every field is then offered on its own; composite components map to no observation
            // type and are skipped there.
            foreach (var fd in fieldDefinitions)
            {
                AddDataSourceToDictionary(dataDict, fd, source);
            }

            return dataDict;
        }

        /// <summary>
        /// Adds a single-field source unless the field's type has no standalone observation or a
        /// source with the same tag and observation type already exists; a Speed field additionally
        /// gets a horizontal velocity source.
        /// </summary>
        static void AddDataSourceToDictionary(Dictionary<DataSource, List<Guid>> dataDict, FieldDefinition fd, IUniqueName source)
        {
            if (fd.FieldType == FieldType.Speed)
            {
                // Create special VelocityHorizontalObservation DataSource
                AddHorizontalVelocitySourceToDictionary(dataDict, fd, source);
            }

            var observationType = GetObservationTypeFromFieldType(fd.FieldType);
            // This check makes the first field for each tag and type win; for example two Double
            // fields tagged A produce one source, and it is mapped to the first field's Id only.
            if (observationType == null || dataDict.Keys.Any(s => Equals(s.Tag, fd.Tag) && s.ObservationType == observationType))
            {
                return;
            }

            var newDs = DataSourceFactory.CreateForObservationType(observationType, source, fd.Tag);
            newDs.Tag = fd.Tag;
            dataDict.Add(newDs, new List<Guid> { fd.Id });
        }

        /// <summary>
        /// Same duplicate rule as AddDataSourceToDictionary, fixed to
        /// VelocityHorizontalObservation, so the array overload later builds velocities for these
        /// sources.
        /// </summary>
        static void AddHorizontalVelocitySourceToDictionary(Dictionary<DataSource, List<Guid>> dataDict, FieldDefinition fd, IUniqueName source)
        {
            var observationType = typeof (VelocityHorizontalObservation);

            if (dataDict.Keys.Any(s => Equals(s.Tag, fd.Tag) && s.ObservationType == observationType))
            {
                return;
            }

            var newDs = DataSourceFactory.CreateForObservationType(observationType, source, fd.Tag);
            newDs.Tag = fd.Tag;
            dataDict.Add(newDs, new List<Guid> { fd.Id });
        }
    }
}
