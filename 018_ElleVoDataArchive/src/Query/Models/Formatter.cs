/*
 * Abstract base for query result columns in the data archive. It holds display settings (name,
 * header, format, alignment, statistic option) together with the data provider that supplies the
 * values. An instance can be built from a provider, copied from another formatter, or loaded from
 * XML, and ToXElement writes the same settings back out. Subclasses run the queries against a
 * database or session service, fill FormattedObservations and supply the timestamps. The base
 * class pads output to the configured alignment and returns "--" for missing entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;

namespace ElleVo.DataArchive.Query.Models
{
    public abstract class Formatter : IFormatter, IUniqueName, IDisposable
    {
        #region Public Properties
        public string VariableName { get; set; }
        public double RollUpValue { get; set; } = 0;
        public StatOption StatOption { get; set; }
        public IQueryDataProvider DataProvider { get; set; }
        /// <summary>
        /// Only subclasses assign this list; GetElementAt reads it by position.
        /// </summary>
        public IList<string> FormattedObservations { get; protected set; }
        public IEnumerable<string> MostRecentFormattedObservation { get; protected set; }
        public Guid Id { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string HeaderName { get; set; }
        /// <summary>
        /// Reads through DataProvider, so it needs a provider to be set.
        /// </summary>
        public string Path => DataProvider.Path;
        public string Format { get; set; }
        public int? Alignment { get; set; }
        public abstract string DisplayName { get; }
        public abstract bool HasObservations { get; }
        // ReSharper disable once InconsistentNaming
        public static string[] LinarFormatOptions = new string[] { "0", "0.0", "0.00", "0.000", "u", "0 u", "0.0 u", "0.00 u", "0.000 u", "#,##0 u", "#,##0.0 u", "#,##0.00 u", "#,##0.000 u", "#.##0 u", "#.##0,0 u", "#.##0,00 u", "#.##0,000 u", "#,##0", "#,##0.0", "#,##0.00", "#,##0.000", "#.##0", "#.##0,0", "#.##0,00", "#.##0,000" };
        #endregion

        #region Constructors
        /// <summary>
        /// Each instance gets a fresh Id. Name and HeaderName both come from either the provider's
        /// full path or its short name, and the statistic defaults to Average.
        /// </summary>
        protected Formatter(IQueryDataProvider dataProvider, bool headerIsFullPath = false)
        {
            Id = Guid.NewGuid();
            Name = headerIsFullPath ? dataProvider.Path : dataProvider.Name;
            HeaderName = headerIsFullPath ? dataProvider.Path : dataProvider.Name;
            DataProvider = dataProvider;
            StatOption = StatOption.Average;
        }

        /// <summary>
        /// The copy keeps the source's Id, Name, Format and Alignment, so it compares equal to the
        /// original under Equals and ==. Observations and RollUpValue are not copied.
        /// </summary>
        protected Formatter(Formatter other)
        {
            Name = other.Name;
            HeaderName = other.HeaderName;
            Id = other.Id;
            DataProvider = other.DataProvider;
            Format = other.Format;
            Description = other.Description;
            StatOption = other.StatOption;
            Alignment = other.Alignment;
            VariableName = other.VariableName;
        }
        /// <summary>
        /// Name falls back to "Column", and HeaderName falls back to that Name. The Id attribute
        /// and the Format element are required: the Guid cast or the .Value access throws if either
        /// is absent. StatOption falls back to None here, not to Average as in the provider
        /// constructor.
        /// </summary>
        protected Formatter(XElement xElement)
        {
            Name = xElement.GetElementValue("Name", "Column");
            HeaderName = xElement.GetElementValue("HeaderName", Name);
            Id = (Guid)xElement.Attribute("Id");
            Description = xElement.GetElementValue("Description", string.Empty);
            Format = xElement.Element("Format").Value;
            var alignment = xElement.Element("Alignment");
            if (alignment != null)
                Alignment = (int)alignment;
            StatOption = xElement.GetElementValue("StatOption", StatOption.None);
           
            // The provider is rebuilt by the factory from its own nested element, written by
            // DataProvider.ToXElement.
            DataProvider = QueryDataSourceProviderFactory.Create(xElement.Element("DataProvider"));
        }
        #endregion
        #region IFormatter
        public void ValidateDataSource()
        {
            DataProvider.ValidateDataSource();
        }

        /// <summary>
        /// Alignment is written only when set, matching the loader, which leaves it null when the
        /// element is absent.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XElement("Name", Name),
                new XElement("HeaderName", HeaderName),
                new XElement("VariableNames", VariableName),
                new XAttribute("Id", Id),
                new XElement("Description", Description));
            element.Add(new XElement("Format", Format));
            if (Alignment.HasValue)
                element.Add(new XElement("Alignment", Alignment.Value));
            element.Add(DataProvider.ToXElement("DataProvider"));
            element.Add(new XElement("StatOption", StatOption));
            return element;
        }
        public virtual string ToFormattedString()
        {
            return String.Empty;
        }
        public virtual string ToAlignedString(string delimiter)
        {
            var formattedString = ToFormattedString();
            // The inner Format builds a composite format string from Alignment. For example, 8
            // gives "{0,8}", which right-pads the text to width 8, and -8 left-aligns it. Without
            // a value, the text is returned unpadded.
            return Alignment.HasValue ? string.Format(string.Format("{{0,{0}}}", Alignment.Value), formattedString) : formattedString;
        }
        #endregion
        #region Object Overrides
        /// <summary>
        /// The hash uses only Id. Objects that are equal under Equals share an Id, so hashing stays
        /// consistent with equality.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            var other = obj as Formatter;
            if (other == null)
                return false;
            return (Name == other.Name && Id == other.Id && Format == other.Format && Alignment == other.Alignment);
        }
        public static bool operator ==(Formatter s1, Formatter s2)
        {
            // The "is null" pattern avoids calling this overloaded operator again on itself.
            if (s1 is null && s2 is null)
                return true;
            if (s1 is null || s2 is null)
                return false;
            return (s1.Name == s2.Name && s1.Id == s2.Id && s1.Format == s2.Format && s1.Alignment == s2.Alignment);
        }
        public static bool operator !=(Formatter s1, Formatter s2)
        {
            return !(s1 == s2);
        }
        #endregion

        #region IDisposable
        public virtual void Dispose()
        {
        }
        #endregion

        public abstract Task<bool> PerformQuery(IQueryableDatabaseService archiveDatabaseService, DateTime startTimeUtc, DateTime endTimeUtc, TimeSpan? minInterval, IProgress<string> progress, CancellationToken cancellationToken);
        public abstract Task<bool> PerformQuery(IQueryableDataService dataService, Session session, IProgress<string> progress, CancellationToken cancellationToken);
        public abstract Task<bool> PerformStatQuery(IQueryableDatabaseService archiveDatabaseService, DateTime startTimeUtc, DateTime endTimeUtc, IProgress<string> progress, CancellationToken cancellationToken);

        /// <summary>
        /// Packs the column settings into a config with a single output item, tagged with
        /// VariableName.
        /// </summary>
        public virtual FormatterConfig GetConfig()
        {
            return new FormatterConfig
            {
                Id = Id,
                DataProvider = DataProvider,
                Items = { new Common.FormattableItem
                        {
                            Alignment = Alignment,
                            Format = Format,
                            HeaderName = HeaderName,
                            Output = true,
                            Tag = VariableName
                            
                        }
                }
            };
        }


        public abstract void UpdateConfig(FormatterConfig formatterConfig);
        /// <summary>
        /// The base versions return empty sequences; subclasses that hold data override them.
        /// </summary>
        public virtual IEnumerable<string> FormatDataAtTime(TimeSpan time)
        {
            return Enumerable.Empty<string>();
        }
        public virtual IEnumerable<string> FormatFirstObservation()
        {
            return Enumerable.Empty<string>();
        }

        public virtual IEnumerable<string> FormatStatObservations()
        {
            return Enumerable.Empty<string>();
        }
        /// <summary>
        /// Returns "--" when there are no observations or the index is out of range. With three
        /// observations, index 5 makes ElementAt throw, the catch turns that into "--", and a
        /// negative index is handled the same way.
        /// </summary>
        public string GetElementAt(int index)
        {
            string value;
            if (FormattedObservations != null && FormattedObservations.Any())
            {
                try
                {
                    value = FormattedObservations.ElementAt(index);
                }
                catch
                {
                    value = "--";
                }
            }
            else
            {
                return "--";
            }

            return value;
        }

        public abstract void AddObservations(Formatter other);
        public abstract void ClearObservations();
        public abstract List<TimeSpan> TimeStamps { get; }
    }
    
}
