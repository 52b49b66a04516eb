/*
 * Holds a survey project's descriptive settings (identifiers, dates, survey description, bounding
 * box, country codes, contractors and sign-off names) and converts them to and from XML.
 * ToXElement writes each setting as a child element. FromXElement reads such an element back,
 * keeping a property's current value when its child is missing and accepting alternative child
 * names for several fields. Property setters raise nothing, so callers that change settings call
 * NotifyChanged to fire the Changed event. Equality compares every stored setting, and the country
 * code array is compared element by element.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.ISO;

#endregion

namespace ElleVo.Configuration
{
    public class ProjectConfiguration : IEquatable<ProjectConfiguration>
    {
        #region Constructors

        public ProjectConfiguration()
        {
            // This runs after the property initializers, so a new instance starts with the local
            // current time instead of the UTC value from the StartDate initializer.
            StartDate = DateTime.Now;
        }

        /// <summary>
        /// Copies every stored setting from another instance. The argument must not be null,
        /// because its first property access would throw NullReferenceException. Changed handlers
        /// are not copied.
        /// </summary>
        public ProjectConfiguration(ProjectConfiguration other)
        {
            ProjectId = other.ProjectId;
            ProjectName = other.ProjectName;
            StartDate = other.StartDate;
            EndDate = other.EndDate;
            SurveyGeneralType = other.SurveyGeneralType;
            SurveyLayoutDescription = other.SurveyLayoutDescription;
            SurveyLocation = other.SurveyLocation;
            // Builds a new array so that later edits to one instance's codes do not show through
            // the other. The strings need no copy because they are immutable.
            NumericCountryCodes = other.NumericCountryCodes.Select(i => i).ToArray();
            WesternMostLongitude = other.WesternMostLongitude;
            EasternMostLongitude = other.EasternMostLongitude;
            SouthernMostLatitude = other.SouthernMostLatitude;
            NorthernMostLatitude = other.NorthernMostLatitude;
            ClientName = other.ClientName;
            PositioningContractor = other.PositioningContractor;
            GeophysicalContractor = other.GeophysicalContractor;
            PositionProcessingContractor = other.PositionProcessingContractor;
            CreatedBy = other.CreatedBy;
            CheckedBy = other.CheckedBy;
            ApprovedBy = other.ApprovedBy;
            VesselName = other.VesselName;
            CompanyLogoPath = other.CompanyLogoPath;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a new element with the caller's name whose children hold the settings.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            // The children use the primary names that FromXElement checks first, so this output
            // reads back without the alternative names. LINQ to XML formats DateTime and double
            // content in its invariant XML form.
            var element = new XElement(name,
                new XElement("CreatedBy", CreatedBy),
                new XElement("CheckedBy", CheckedBy),
                new XElement("ApprovedBy", ApprovedBy),
                new XElement("VesselName", VesselName),
                new XElement("CompanyLogoPath", CompanyLogoPath),
                new XElement("ProjectId", ProjectId),
                new XElement("ProjectName", ProjectName),
                new XElement("StartDate", StartDate),
                new XElement("WesternMostLongitude", WesternMostLongitude),
                new XElement("EasternMostLongitude", EasternMostLongitude),
                new XElement("SouthernMostLatitude", SouthernMostLatitude),
                new XElement("NorthernMostLatitude", NorthernMostLatitude),
                new XElement("SurveyGeneralType", SurveyGeneralType),
                new XElement("SurveyLayoutDescription", SurveyLayoutDescription),
                new XElement("SurveyLocation", SurveyLocation),
                new XElement("NumericCountryCodes", NumericCountryCodes.ToCsvString()),
                new XElement("ClientName", ClientName),
                new XElement("PositioningContractor", PositioningContractor),
                new XElement("GeophysicalContractor", GeophysicalContractor),
                new XElement("PositionProcessingContractor", PositionProcessingContractor)
            );

            // EndDate is written only when it is set, so a missing EndDate child stands for no end
            // date.
            if (EndDate.HasValue)
                element.Add(new XElement("EndDate", EndDate));

            return element;
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every property unchanged.
            if (element == null)
                return;

            // Each read casts the child element. A missing child casts to null and the ?? keeps
            // the current value, so a partial element updates only the fields it contains.
            CreatedBy = (string)element.Element("CreatedBy") ?? CreatedBy;
            CheckedBy = (string)element.Element("CheckedBy") ?? CheckedBy;
            ApprovedBy = (string)element.Element("ApprovedBy") ?? ApprovedBy;
            VesselName = (string)element.Element("VesselName") ?? VesselName;
            CompanyLogoPath = (string)element.Element("CompanyLogoPath") ?? CompanyLogoPath;
            // When ProjectId is absent, a Number child is tried next, and the current value is
            // kept only if both are absent. StartDate, SurveyGeneralType, SurveyLayoutDescription,
            // SurveyLocation, ClientName and PositioningContractor use the same two-name order
            // below.
            ProjectId = (string)element.Element("ProjectId") ?? (string)element.Element("Number") ?? ProjectId;
            ProjectName = (string)element.Element("ProjectName") ?? ProjectName;
            // The nullable DateTime and double casts throw FormatException when the child exists
            // but its text cannot be parsed. In that case the properties read before it have
            // already been updated.
            StartDate = (DateTime?)element.Element("StartDate") ?? (DateTime?)element.Element("Date") ?? StartDate;
            EndDate = element.GetElementValue("EndDate", EndDate);
            WesternMostLongitude = (double?)element.Element("WesternMostLongitude") ?? WesternMostLongitude;
            EasternMostLongitude = (double?)element.Element("EasternMostLongitude") ?? EasternMostLongitude;
            SouthernMostLatitude = (double?)element.Element("SouthernMostLatitude") ?? SouthernMostLatitude;
            NorthernMostLatitude = (double?)element.Element("NorthernMostLatitude") ?? NorthernMostLatitude;
            SurveyGeneralType = (string)element.Element("SurveyGeneralType") ?? (string)element.Element("Category") ?? SurveyGeneralType;
            SurveyLayoutDescription = (string)element.Element("SurveyLayoutDescription") ?? (string)element.Element("Description") ?? SurveyLayoutDescription;
            SurveyLocation = (string)element.Element("SurveyLocation") ?? (string)element.Element("Location") ?? SurveyLocation;
            // Unlike the other fields, this one has no ?? fallback. When the child is missing, the
            // extension receives null and its result replaces the current codes.
            NumericCountryCodes = ((string)element.Element("NumericCountryCodes")).ToIntArrayFromCsvString();
            ClientName = (string)element.Element("ClientName") ?? (string)element.Element("Client") ?? ClientName;
            PositioningContractor = (string)element.Element("PositioningContractor") ?? (string)element.Element("SurveyContractor") ?? PositioningContractor;
            GeophysicalContractor = (string)element.Element("GeophysicalContractor") ?? GeophysicalContractor;
            PositionProcessingContractor = (string)element.Element("PositionProcessingContractor") ?? PositionProcessingContractor;
        }

        #endregion

        #region Properties

        public string ProjectId { get; set; } = string.Empty;

        public string ProjectName { get; set; } = string.Empty;

        public DateTime StartDate { get; set; } = DateTime.UtcNow;

        public DateTime? EndDate { get; set; }

        public string SurveyGeneralType { get; set; } = string.Empty;

        public string SurveyLayoutDescription { get; set; } = string.Empty;

        public string SurveyLocation { get; set; } = string.Empty;

        public int[] NumericCountryCodes { get; set; } = Array.Empty<int>();

        public double WesternMostLongitude { get; set; } = -180;

        public double EasternMostLongitude { get; set; } = 180;

        public double SouthernMostLatitude { get; set; } = -90;

        public double NorthernMostLatitude { get; set; } = 90;

        public string ClientName { get; set; } = string.Empty;

        public string PositioningContractor { get; set; } = string.Empty;

        public string GeophysicalContractor { get; set; } = string.Empty;

        public string PositionProcessingContractor { get; set; } = string.Empty;

        public string CreatedBy { get; set; } = string.Empty;

        public string CheckedBy { get; set; } = string.Empty;

        public string ApprovedBy { get; set; } = string.Empty;

        public string VesselName { get; set; } = string.Empty;

        public string CompanyLogoPath { get; set; } = string.Empty;

        /// <summary>
        /// Maps each stored code to the first ISO3166 country with that CountryCode, drops codes
        /// with no match and keeps the code order. For example, two codes where one has no match
        /// yield one country. The query runs again on each enumeration, so it reflects the current
        /// array.
        /// </summary>
        public IEnumerable<Country> Countries => NumericCountryCodes
            .Select(item => ISO3166.AllCountries.FirstOrDefault(i => i.CountryCode == item))
            .Where(found => found != null);

        #endregion

        #region Events

        public event EventHandler Changed;
        /// <summary>
        /// The property setters never raise Changed, so code that changes settings must call this
        /// itself.
        /// </summary>
        public void NotifyChanged()
        {
            // Any exception from a handler is swallowed. Delegate invocation stops at the first
            // throw, so handlers after the failing one are not called.
            try
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
                // ignored
            }
        }

        #endregion

        public bool Equals(ProjectConfiguration other)
        {
            // A null argument is never equal, and the same reference is always equal.
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Every stored property takes part. Countries is left out because it is derived from
            // NumericCountryCodes. DateTime.Equals compares ticks only, so equal times of
            // different Kind match, and double.Equals treats NaN as equal to NaN.
            return
            ProjectId == other.ProjectId &&
            ProjectName == other.ProjectName &&
            StartDate.Equals(other.StartDate) &&
            EndDate.Equals(other.EndDate) &&
            SurveyGeneralType == other.SurveyGeneralType &&
            SurveyLayoutDescription == other.SurveyLayoutDescription &&
            SurveyLocation == other.SurveyLocation &&
            NumericCountryCodes.SequenceEqual(other.NumericCountryCodes) &&
            WesternMostLongitude.Equals(other.WesternMostLongitude) &&
            EasternMostLongitude.Equals(other.EasternMostLongitude) &&
            SouthernMostLatitude.Equals(other.SouthernMostLatitude) &&
            NorthernMostLatitude.Equals(other.NorthernMostLatitude) &&
            ClientName == other.ClientName &&
            PositioningContractor == other.PositioningContractor &&
            GeophysicalContractor == other.GeophysicalContractor &&
            PositionProcessingContractor == other.PositionProcessingContractor &&
            CreatedBy == other.CreatedBy &&
            CheckedBy == other.CheckedBy &&
            ApprovedBy == other.ApprovedBy &&
            VesselName == other.VesselName &&
            CompanyLogoPath == other.CompanyLogoPath;

        }
    }
}
