/*
 * Holds the settings of one data archive and moves them to and from XML. A config starts either
 * from the defaults set by the parameterless constructor or as a copy of another config.
 * FromXElement then overwrites it from an element in the layout that ToXElement writes, so the two
 * methods must agree on element names. StartNewDb and ShouldDownSampleData never appear in the
 * XML, and Equals compares settings field by field, with data source ids compared in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.DataArchive.Models
{
    public class DataArchiveConfig : IEquatable<DataArchiveConfig>
    {
        /// <summary>
        /// Starting value of MaxDatabaseSize. FromXElement keeps the current value when its element
        /// is absent, so a default-built config that loads XML without MaxDatabaseSize still holds
        /// 2000.
        /// </summary>
        private const int DefaultDatabaseSizeLimit = 2000;

        /// <summary>
        /// Defaults are MinInterval decimation, a one-second sample interval, an empty trigger id,
        /// no data sources, and an empty logging name and backup arguments. SessionName and
        /// BackupLocation stay null and both flags stay false.
        /// </summary>
        public DataArchiveConfig()
        {
            DownSampleType = DecimationStrategyType.MinInterval;
            MinSampleInterval = DefaultMinSampleInterval;
            ObservationTriggerId = Guid.Empty;
            DataSourceIds = new List<Guid>();
            LoggingName = string.Empty;
            MaxDatabaseSize = DefaultDatabaseSizeLimit;
            CustomBackupArgs = string.Empty;
        }

        public DataArchiveConfig(DataArchiveConfig other)
        {
            DownSampleType = other.DownSampleType;
            MinSampleInterval = other.MinSampleInterval;
            ObservationTriggerId = other.ObservationTriggerId;
            // The ids go into a new list, so adding or removing ids on the copy leaves the
            // original's list unchanged; the remaining members are assigned directly.
            DataSourceIds = new List<Guid>(other.DataSourceIds);
            StartNewDb = other.StartNewDb;
            ShouldDownSampleData = other.ShouldDownSampleData;
            LoggingName = other.LoggingName;
            NameSession = other.NameSession;
            SessionName = other.SessionName;
            BackupLocation = other.BackupLocation;
            MaxDatabaseSize = other.MaxDatabaseSize;
            CustomBackupArgs = other.CustomBackupArgs;
        }

        /// <summary>
        /// A null element leaves every setting as it is. StartNewDb and ShouldDownSampleData are
        /// not read, so they keep their current values.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            DownSampleType = element.GetElementValue("DownSampleType", DownSampleType);
            // The nullable casts give null for a missing element, so ?? keeps the current value.
            // TimeSpan is parsed in XML duration form, e.g. PT1S for one second, which is the form
            // ToXElement writes.
            MinSampleInterval = (TimeSpan?)element.Element("MinSampleInterval") ?? MinSampleInterval;
            ObservationTriggerId = (Guid?)element.Element("ObservationTriggerId") ?? ObservationTriggerId;
            // Ids are replaced, not merged: the list is cleared even when the DataSources element
            // is missing, which leaves it empty.
            DataSourceIds.Clear();
            var dataSourcesElement = element.Element("DataSources");
            if (dataSourcesElement != null)
            {
                // Each DataSource needs an Id attribute holding a Guid. The explicit cast throws
                // when the attribute is missing or malformed, and the fields read before that
                // point stay overwritten.
                foreach (var dataSourceElement in dataSourcesElement.Elements("DataSource"))
                    DataSourceIds.Add((Guid)dataSourceElement.Attribute("Id"));
            }
            // Unlike the fields above, a missing LoggingName or BackupLocation element sets the
            // value to null instead of keeping it.
            LoggingName = (string)element.Element("LoggingName");
            MaxDatabaseSize = (double?)element.Element("MaxDatabaseSize") ?? MaxDatabaseSize;
            BackupLocation = (string)element.Element("BackupLocation");
            // A missing NameSession, SessionName or CustomBackupArgs element falls back to a fixed
            // default (false or an empty string), not to the current value.
            NameSession = (bool?)element.Element("NameSession") ?? false;
            SessionName = (string)element.Element("SessionName") ?? string.Empty;
            CustomBackupArgs = (string)element.Element("CustomBackupArgs") ?? string.Empty;
        }

        /// <summary>
        /// Builds an element with the given name and one child per serialized setting; StartNewDb
        /// and ShouldDownSampleData are not written.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                                       new XElement("DownSampleType", DownSampleType),
                                       new XElement("MinSampleInterval", MinSampleInterval),
                                       new XElement("ObservationTriggerId", ObservationTriggerId)
                );
            if (DataSourceIds != null)
            {
                var dataSourcesElement = new XElement("DataSources",
                                                      new XAttribute("MinSampleInterval", MinSampleInterval));
                DataSourceIds.ForEach(ds =>
                                      dataSourcesElement.Add(new XElement("DataSource", new XAttribute("Id", ds))));
                element.Add(dataSourcesElement);
            }
            element.Add(new XElement("LoggingName", LoggingName));
            element.Add(new XElement("MaxDatabaseSize", MaxDatabaseSize));
            element.Add(new XElement("BackupLocation", BackupLocation));
            element.Add(new XElement("NameSession", NameSession));
            element.Add(new XElement("CustomBackupArgs", CustomBackupArgs));
            // SessionName is written only when it is non-empty. On reading, a missing element
            // becomes an empty string, so null and empty both come back as empty.
            if (!string.IsNullOrEmpty(SessionName))
            {
                element.Add(new XElement("SessionName", SessionName));
            }
            return element;
        }

        public DecimationStrategyType DownSampleType { get; set; }
        public TimeSpan MinSampleInterval { get; set; }
        private static readonly TimeSpan DefaultMinSampleInterval = TimeSpan.FromSeconds(1);
        public Guid ObservationTriggerId { get; set; }
        public List<Guid> DataSourceIds { get; set; }
        public bool StartNewDb { get; set; }
        public string LoggingName { get; set; }
        public bool NameSession { get; set; }
        public string SessionName { get; set; }

        public bool ShouldDownSampleData { get; set; }
        public string BackupLocation { get; set; }
        public string CustomBackupArgs { get; set; }
        public double MaxDatabaseSize { get; set; }

        /// <summary>
        /// A null argument is unequal and the same instance is equal. Otherwise every listed
        /// setting must match; ShouldDownSampleData is not compared.
        /// </summary>
        public bool Equals(DataArchiveConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // SequenceEqual makes the id comparison order-sensitive, so lists [A, B] and [B, A]
            // are unequal. MaxDatabaseSize uses double.Equals, which treats two NaN values as
            // equal.
            return DownSampleType == other.DownSampleType
                   && MinSampleInterval.Equals(other.MinSampleInterval)
                   && ObservationTriggerId == other.ObservationTriggerId
                   && DataSourceIds.SequenceEqual(other.DataSourceIds)
                   && StartNewDb == other.StartNewDb
                   && LoggingName == other.LoggingName
                   && CustomBackupArgs == other.CustomBackupArgs
                   && NameSession == other.NameSession
                   && SessionName == other.SessionName
                   && BackupLocation == other.BackupLocation
                   && MaxDatabaseSize.Equals(other.MaxDatabaseSize);
        }
    }
}
