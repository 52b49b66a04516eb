/*
 * Entity classes for versioned XML configuration files that belong to a station, and for
 * change-log entries that each point at one such file. The XML is held in memory as an XDocument
 * and is stored as text in a column named Document, converted in both directions through
 * DocumentXML.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Xml.Linq;
using ElleVo.Common.Time;

namespace ElleVo.DataArchive.DataModels
{
    public class ConfigurationFile
    {
        private DateTime utcTime;

        public int Id { get; set; }
        public Guid Source { get; set; }
        public int Revision { get; set; }
        public int StationId { get; set; }
        [ForeignKey("StationId")]
        public virtual Station Station { get; set; }
        public string UserId { get; set; }

        [NotMapped]
        public XDocument Document { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [Column("Document")]
        public string DocumentXML
        {
            get
            {
                // XDocument.ToString leaves out the XML declaration, so the declaration is added
                // in front when there is one; a null Document throws here.
                return (Document.Declaration?.ToString() ?? string.Empty) + Document.ToString();
            }
            set
            {
                // Reading a row parses the stored text again, so malformed XML makes
                // XDocument.Parse throw.
                this.Document = XDocument.Parse(value);
            }
        }

        /// <summary>
        /// Every assigned time passes through ToKindUtc before it reaches the backing field.
        /// </summary>
        [Column(TypeName = "datetime2")]
        public DateTime UtcTime { get { return utcTime; } set { utcTime = value.ToKindUtc(); } }
    }

    public class ConfigurationChangeLogItem
    {
        public int Id { get; set; }
        public int ConfigurationFileId { get; set; }
        [ForeignKey("ConfigurationFileId")]
        public virtual ConfigurationFile ConfigurationFile { get; set; }
        public string Change { get; set; }
    }
}
