/*
 * Holds one quick-fix query definition: its name, description, export file filter, report header,
 * repeated template, footer and a list of formatter configs. One XML shape serves the config file,
 * the database string from ConfigToDbFormat and the Data of the FixQuery built by ToDb.
 * FromXElement reads any of these back because it never checks the root element's name. The copy
 * constructor and Equals let a caller edit a copy and compare it with the original.
 */
using ElleVo.Common.Extensions;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.QuickFix.Models
{
    class QuickFixQueryConfig : IEquatable<QuickFixQueryConfig>
    {
        #region Construction and Configuration

        public QuickFixQueryConfig()
        {
            // Each new config gets a fresh Id. The XML form never carries the Id, so it survives
            // only through the copy constructor and ToDb.
            this.Id = Guid.NewGuid();

            this.FormatterConfigs = new List<FormatterConfig>();

            this.ExportFileFilter = "Comma Separated Values (*.csv)|*.csv";
        }

        public QuickFixQueryConfig(QuickFixQueryConfig other)
        {
            this.Id = other.Id;
            this.Name = other.Name;
            this.Description = other.Description;
            this.ExportFileFilter = other.ExportFileFilter;
            this.ReportHeader = other.ReportHeader;
            this.RepeatedTemplate = other.RepeatedTemplate;
            this.ReportFooter = other.ReportFooter;

            // deep copy
            this.FormatterConfigs = other.FormatterConfigs.Select(s => new FormatterConfig(s)).ToList();
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            
            // A missing Name or Description element reads as null. ToXElement, however, writes a
            // null value as an empty element, which reads back as an empty string, so a null Name
            // becomes "" after one save and load.
            this.Name = (string)element.Element("Name");
            this.Description = (string)element.Element("Description");
            this.ExportFileFilter = element.GetElementValue("ExportFileFilter");
            // The three template fields fall back to an empty string when their elements are
            // absent.
            this.ReportHeader = (string)element.Element("ReportHeader") ?? string.Empty;
            this.RepeatedTemplate = (string)element.Element("RepeatedTemplate") ?? string.Empty;
            this.ReportFooter = (string)element.Element("ReportFooter") ?? string.Empty;

            // Cleared first so that reading replaces the formatter list instead of appending to
            // it.
            this.FormatterConfigs.Clear();

            var formattersElement = element.Element("Formatters");
            if (formattersElement != null)
            {
                var configElements = formattersElement.Elements("Formatter");
                foreach (var configElement in configElements)
                {
                    this.FormatterConfigs.Add(new FormatterConfig(configElement));
                }
            }
        }

        public XElement ToXElement(XName name)
        {
            // Element order here is Name, Description, ExportFileFilter, ReportHeader,
            // ReportFooter, RepeatedTemplate, then Formatters. FromXElement looks elements up by
            // name, so the order does not matter when reading.
            var elem = new XElement(name,
                new XElement("Name", this.Name),
                new XElement("Description", this.Description),
                new XElement("ExportFileFilter", this.ExportFileFilter),
                new XElement("ReportHeader", this.ReportHeader),
                new XElement("ReportFooter", this.ReportFooter),
                new XElement("RepeatedTemplate", this.RepeatedTemplate)
            );

            var formattersElement = new XElement("Formatters");
            foreach (var fc in this.FormatterConfigs)
            {
                formattersElement.Add(fc.ToXElement("Formatter"));
            }
            elem.Add(formattersElement);
            return elem;
        }

        /// <summary>
        /// Get pretty xml string config for the database.
        /// </summary>
        public string ConfigToDbFormat()
        {
            var element = ToXElement("Config");
            // XElement.ToString without options produces indented XML, which gives the pretty
            // string stored in the database.
            return element.ToString();
        }

        /// <summary>
        /// Parse pretty xml string and set values from element.
        /// </summary>
        public void ConfigFromDbFormat(string config)
        {
            if (config == null)
                return;
            // XElement.Parse throws on malformed text, while a null string returns earlier and
            // leaves the config unchanged.
            var element = XElement.Parse(config);
            FromXElement(element);
        }

        #endregion

        #region REquest config properties

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
        
        public List<FormatterConfig> FormatterConfigs { get; set; }

        public string ExportFileFilter { get; set; }

        public string ReportHeader { get; set; }

        public string RepeatedTemplate { get; set; }

        public string ReportFooter { get; set; }

        #endregion

        public FixQuery ToDb()
        {
            // Data uses a FixQuery root rather than the Config root of ConfigToDbFormat.
            // FromXElement reads both the same way.
            return new FixQuery
            {
                Id = this.Id,
                Name = this.Name,
                Description = this.Description,
                ItemType =  "Query",
                Data = this.ToXElement("FixQuery").ToString()
            };
        }

        public bool Equals(QuickFixQueryConfig other)
        {
            // Null and same-reference cases are settled first. Otherwise the Id, Name, formatter
            // lists (through EqualsAll), filter and template fields are compared.
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return this.Id == other.Id &&
                this.Name == other.Name &&
                this.FormatterConfigs.EqualsAll(other.FormatterConfigs) &&
                this.ExportFileFilter == other.ExportFileFilter &&
                this.ReportHeader == other.ReportHeader &&
                this.RepeatedTemplate == other.RepeatedTemplate &&
                this.ReportFooter == other.ReportFooter;
        }

     
    }
}
