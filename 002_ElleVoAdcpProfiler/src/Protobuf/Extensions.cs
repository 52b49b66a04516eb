/*
 * Converts between the protobuf message types used on the wire and the ADCP domain models, in both
 * directions, for global attributes, profiles and per-bin profile records. Plain numbers are
 * wrapped in unit types or unwrapped from them (metres, metres per second, degrees, Celcius), and
 * times go through Unix-time conversion. Positions cross between WGS84 on the wire and the working
 * coordinate system through the shared Geodesy instance. The profile methods hand each bin to the
 * record methods, so each pair of methods must stay in step field for field.
 */
namespace ElleVo.AdcpProfiler.Protobuf
{
    using System;
    using System.Collections.Generic;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Time;
    using ElleVo.Common.Units;
    using ElleVo.AdcpProfiler.Models.Processing;
    using ElleVo.AdcpProfiler.Models.Status;
    using ElleVo.AdcpProfiler.NetworkServices;
    using ElleVo.Geodetics;

    /// <summary>
    /// Holds only stateless static mappers. The one shared dependency is Geodesy.Instance, which
    /// both profile conversions read.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Convert global attributes Protobuffer DTO to ElleVo Model.
        /// </summary>
        /// <param name="value">Protobuf ADCP Global Attributes DTO</param>
        /// <returns>a global attributes model</returns>
        public static Models.GlobalAttributes FromDto(this Adcp.ProtoBuf.GlobalAttributes value)
        {
            // Copies every attribute one to one with three exceptions. The three dates are rebuilt
            // from Unix time. The four geospatial bounds are wrapped as Latitude and Longitude
            // from degrees. TimeCoverageStart and TimeCoverageEnd are not converted like the other
            // dates but passed through as they are. A null argument throws a
            // NullReferenceException on the first property read.
            return new Models.GlobalAttributes()
            {
                Acknowledgement = value.Acknowledgement,
                CdmDataType = value.CdmDataType,
                Comment = value.Comment,
                ContributorName = value.ContributorName,
                ContributorRole = value.ContributorRole,
                Conventions = value.Conventions,
                CreatorEmail = value.CreatorEmail,
                CreatorInstitution = value.CreatorInstitution,
                CreatorName = value.CreatorName,
                CreatorType = value.CreatorType,
                CreatorUrl = value.CreatorUrl,
                DateCreated = value.DateCreated.FromUnixTime(),
                DateIssued = value.DateIssued.FromUnixTime(),
                DateModified = value.DateModified.FromUnixTime(),
                FeatureType = value.FeatureType,
                GeospatialBounds = value.GeospatialBounds,
                GeospatialBoundsCrs = value.GeospatialBoundsCrs,
                GeospatialBoundsVerticalCrs = value.GeospatialBoundsVerticalCrs,
                GeospatialLatMax = Latitude.FromDegrees(value.GeospatialLatMax),
                GeospatialLatMin = Latitude.FromDegrees(value.GeospatialLatMin),
                GeospatialLonMax = Longitude.FromDegrees(value.GeospatialLonMax),
                GeospatialLonMin = Longitude.FromDegrees(value.GeospatialLonMin),
                History = value.History,
                Id = value.Id,
                Institution = value.Institution,
                Instrument = value.Instrument,
                InstrumentVocabulary = value.InstrumentVocabulary,
                Keywords = value.Keywords,
                KeywordsVocabulary = value.KeywordsVocabulary,
                MetadataLink = value.MetadataLink,
                NamingAuthority = value.NamingAuthority,
                Platform = value.Platform,
                PlatformVocabulary = value.PlatformVocabulary,
                ProcessingLevel = value.ProcessingLevel,
                ProductVersion = value.ProductVersion,
                Program = value.Program,
                Project = value.Project,
                PublisherEmail = value.PublisherEmail,
                PublisherInstitution = value.PublisherInstitution,
                PublisherName = value.PublisherName,
                PublisherType = value.PublisherType,
                PublisherUrl = value.PublisherUrl,
                References = value.References,
                Source = value.Source,
                StandardNameVocabulary = value.StandardNameVocabulary,
                Summary = value.Summary,
                TimeCoverageStart = value.TimeCoverageStart,
                TimeCoverageEnd = value.TimeCoverageEnd,
                Title = value.Title,
            };
        }

        /// <summary>
        /// Convert a global attributes model to Protobuffer global attributes DTO
        /// </summary>
        /// <param name="value">a global attributes model</param>
        /// <returns>Protobuf ADCP Global Attributes DTO</returns>
        public static Adcp.ProtoBuf.GlobalAttributes ToDto(Models.GlobalAttributes value)
        {
            // Mirror of the conversion above and must list the same fields. It has no this
            // modifier, so callers invoke it as Extensions.ToDto(model) rather than as an
            // extension. Dates become a seconds count through ToUnixTime().TotalSeconds. The
            // latitude and longitude bounds are narrowed from decimal degrees to float, so a value
            // read back through FromDto can differ in its last digits.
            return new Adcp.ProtoBuf.GlobalAttributes()
            {
                Acknowledgement = value.Acknowledgement,
                CdmDataType = value.CdmDataType,
                Comment = value.Comment,
                ContributorName = value.ContributorName,
                ContributorRole = value.ContributorRole,
                Conventions = value.Conventions,
                CreatorEmail = value.CreatorEmail,
                CreatorInstitution = value.CreatorInstitution,
                CreatorName = value.CreatorName,
                CreatorType = value.CreatorType,
                CreatorUrl = value.CreatorUrl,
                DateCreated = value.DateCreated.ToUnixTime().TotalSeconds,
                DateIssued = value.DateIssued.ToUnixTime().TotalSeconds,
                DateModified = value.DateModified.ToUnixTime().TotalSeconds,
                FeatureType = value.FeatureType,
                GeospatialBounds = value.GeospatialBounds,
                GeospatialBoundsCrs = value.GeospatialBoundsCrs,
                GeospatialBoundsVerticalCrs = value.GeospatialBoundsVerticalCrs,
                GeospatialLatMax = (float)value.GeospatialLatMax.DecimalDegrees,
                GeospatialLatMin = (float)value.GeospatialLatMin.DecimalDegrees,
                GeospatialLonMax = (float)value.GeospatialLonMax.DecimalDegrees,
                GeospatialLonMin = (float)value.GeospatialLonMin.DecimalDegrees,
                History = value.History,
                Id = value.Id,
                Institution = value.Institution,
                Instrument = value.Instrument,
                InstrumentVocabulary = value.InstrumentVocabulary,
                Keywords = value.Keywords,
                KeywordsVocabulary = value.KeywordsVocabulary,
                MetadataLink = value.MetadataLink,
                NamingAuthority = value.NamingAuthority,
                Platform = value.Platform,
                PlatformVocabulary = value.PlatformVocabulary,
                ProcessingLevel = value.ProcessingLevel,
                ProductVersion = value.ProductVersion,
                Program = value.Program,
                Project = value.Project,
                PublisherEmail = value.PublisherEmail,
                PublisherInstitution = value.PublisherInstitution,
                PublisherName = value.PublisherName,
                PublisherType = value.PublisherType,
                PublisherUrl = value.PublisherUrl,
                References = value.References,
                Source = value.Source,
                StandardNameVocabulary = value.StandardNameVocabulary,
                Summary = value.Summary,
                TimeCoverageStart = value.TimeCoverageStart,
                TimeCoverageEnd = value.TimeCoverageEnd,
                Title = value.Title,
            };
        }

        /// <summary>
        /// Map the Protobuf ADCP Profile type to ProfileStatus in ElleVo.
        /// </summary>
        /// <param name="dto">Protobuf ADCP profile Dto.</param>
        /// <returns>Profile status model</returns>
        public static Models.Status.ProfileStatus FromDto(this Adcp.ProtoBuf.Profile dto)
        {
            // Every unit-typed value is built first, then the record list, and all of them go to
            // the ProfileStatus constructor in its positional order.
            var time = dto.Posix.FromUnixTime();
            // The point keeps the Crs code from the message. ToDto fills that code from the WGS84
            // position it produces.
            var location = new Geographic2D(Latitude.FromDegrees(dto.Lat), Longitude.FromDegrees(dto.Lon), dto.Crs); 
            // The model holds positions in the working system, so the wire position is converted
            // out of WGS84 here. Unlike in ToDto, the result is not checked with IsInvalid.
            var workLocation = Geodesy.Instance.WGS84.ToWorking(location);
            var temp = Temperature.FromCelcius(dto.Temp);
            var hdg = Angle.FromDegrees(dto.Hdg);
            var cmg = Angle.FromDegrees(dto.Cmg);
            var spd = Speed.FromMetersPerSecond(dto.Spd);
            var wd = Length.FromMetres(dto.Wd);
            // Each bin is converted with the record FromDto below, in the message's bin order. An
            // empty Recs gives an empty list, not null.
            var records = new List<Models.Status.ProfileRecord>();
            foreach (var rec in dto.Recs)
            {
                records.Add(rec.FromDto());
            }

            // The Id key becomes a Guid through GetItemGuid, paired with GetItemKey in ToDto. The
            // three trailing arguments are null because none of the eleven fields read from the
            // message feeds them, so they are lost on a round trip.
            return new Models.Status.ProfileStatus(
                dto.Id.GetItemGuid(),
                time,
                workLocation,
                records,
                temp,
                hdg,
                cmg,
                spd,
                wd,
                null,
                null,
                null);
        }

        /// <summary>
        /// Map a ElleVo ProfileStatus model to a Protobuf ADCP Profile type.
        /// </summary>
        /// <param name="model">A ProfileStatus model of an ADCP velocity measuring system</param>
        /// <returns>Protobuf ADCP profile Dto.</returns>
        public static Adcp.ProtoBuf.Profile ToDto(this ProfileStatus model)
        {
            // The location is converted back to WGS84 before anything else is built. An invalid
            // result therefore stops publishing before any message exists.
            var location = Geodesy.Instance.WGS84.FromWorking(model.Location);
            if (location.IsInvalid)
            {
                throw new Exception("Cannot publish profile - position invalid when converted to WGS84 - check geodetic transform");
            }

            // Bins are converted in model order with the record ToDto below.
            var recs = new List<Adcp.ProtoBuf.ProfileRecord>();
            foreach (var r in model.Bins)
            {
                recs.Add(r.ToDto());
            }

            // SourceId becomes the string key that the message carries. FromDto turns it back with
            // GetItemGuid.
            string itemKey = model.SourceId.GetItemKey();

            // Recs = { recs } is a collection initializer: it calls the repeated field's Add with
            // the whole list, so every bin is appended. All other values are unwrapped to plain
            // numbers: degrees for position and angles, seconds for time, Celcius for temperature,
            // metres per second for speed and metres for water depth.
            return new Adcp.ProtoBuf.Profile()
            {
                Id = itemKey,
                Lat = location.Lat.DecimalDegrees,
                Lon = location.Lon.DecimalDegrees,
                Crs = location.CrsCode,
                Posix = model.SampleTime.ToUnixTime().TotalSeconds,
                Recs = { recs },                
                Temp = model.Temperature.Celcius,
                Hdg = model.VesselHeading.DecimalDegrees,
                Cmg = model.VesselCMG.DecimalDegrees,
                Spd = model.VesselSpeed.MetresPerSecond,
                Wd = model.WaterDepth.Metres
            };
        }

        /// <summary>
        /// Convert a protobuff-based profile record to an ADCP profile status record.
        /// </summary>
        /// <param name="dto">A profile record carrying velocity and statistics from ADCP</param>
        /// <returns>ADCP profile status record</returns>
        public static ProfileRecord FromDto(this Adcp.ProtoBuf.ProfileRecord dto)
        {
            // Each bin carries its elevation in metres and the observation count N as is. East and
            // north velocity each come as mean, median and standard deviation in metres per
            // second, and the wire names Avg, Med and Std stand for those three.
            return new ProfileRecord()
            {
                Elevation = Length.FromMetres(dto.Elev),
                NumObservation = dto.N,
                VelocityEastAvg = Speed.FromMetersPerSecond(dto.AvgE),
                VelocityNorthAvg = Speed.FromMetersPerSecond(dto.AvgN),
                VelocityEastMed = Speed.FromMetersPerSecond(dto.MedE),
                VelocityNorthMed = Speed.FromMetersPerSecond(dto.MedN),
                VelocityEastStd = Speed.FromMetersPerSecond(dto.StdE),
                VelocityNorthStd = Speed.FromMetersPerSecond(dto.StdN)
            };
        }

        /// <summary>
        /// Convert an ADCP profile status record to protobuff-based profile record 
        /// </summary>
        /// <param name="model">A profile record carrying velocity and statistics from ADCP</param>
        /// <returns>ADCP profile status protobuf record</returns>
        public static Adcp.ProtoBuf.ProfileRecord ToDto(this ProfileRecord model)
        {
            // Field for field the inverse of the mapping above. A field added to one method must
            // be added to the other.
            return new Adcp.ProtoBuf.ProfileRecord()
            {
                Elev = model.Elevation.Metres,
                N = model.NumObservation,
                AvgE = model.VelocityEastAvg.MetresPerSecond,
                AvgN = model.VelocityNorthAvg.MetresPerSecond,
                MedE = model.VelocityEastMed.MetresPerSecond,
                MedN = model.VelocityNorthMed.MetresPerSecond,
                StdE = model.VelocityEastStd.MetresPerSecond,
                StdN = model.VelocityNorthStd.MetresPerSecond
            };
        }
    }
}
