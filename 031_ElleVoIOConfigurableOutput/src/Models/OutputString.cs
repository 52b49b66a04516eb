using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.IO.ConfigurableOutput.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// One line of a configurable output: an optional prefix, the formatted fields joined by the
    /// delimiter, an optional NMEA checksum and an optional line ending.
    /// </summary>
    public class OutputString
    {
        public OutputString(ConfigurableOutput configurableOutput)
        {
            ConfigurableOutput = configurableOutput;
            Name = "Output String";
            Prefix = string.Empty;
            HasDelimiter = true;
            DelimiterType = DelimiterType.Comma;
            Delimiter = ",";
            HasNewLine = true;
            NewLineType = NewLineType.CRLF;
            OutputFields = new List<DataFormatter>();
        }

        public ConfigurableOutput ConfigurableOutput { get; }

        public string Name { get; set; }

        public bool HasPrefix { get; set; }

        public string Prefix { get; set; }

        public bool HasDelimiter { get; set; }

        public DelimiterType DelimiterType { get; set; }

        /// <summary>
        /// The delimiter text used when DelimiterType is Other.
        /// </summary>
        public string Delimiter { get; set; }

        public bool HasNewLine { get; set; }

        public NewLineType NewLineType { get; set; }

        /// <summary>
        /// Appends "*hh" (the NMEA XOR checksum) to a string that starts with '$' or '!'.
        /// </summary>
        public bool AppendChecksum { get; set; }

        public IList<DataFormatter> OutputFields { get; set; }

        /// <summary>
        /// The text placed between fields: empty without a delimiter.
        /// </summary>
        public string DelimiterText
        {
            get
            {
                if (!HasDelimiter)
                    return string.Empty;

                switch (DelimiterType)
                {
                    case DelimiterType.Comma:
                        return ",";
                    case DelimiterType.Tab:
                        return "\t";
                    case DelimiterType.SemiColon:
                        return ";";
                    case DelimiterType.Colon:
                        return ":";
                    case DelimiterType.Space:
                        return " ";
                    default:
                        return Delimiter ?? string.Empty;
                }
            }
        }

        public string NewLineText
        {
            get
            {
                if (!HasNewLine)
                    return string.Empty;

                switch (NewLineType)
                {
                    case NewLineType.CR:
                        return "\r";
                    case NewLineType.LF:
                        return "\n";
                    case NewLineType.LFCR:
                        return "\n\r";
                    default:
                        return "\r\n";
                }
            }
        }

        /// <summary>
        /// Builds the line from the current values, e.g. prefix "$XXPOS", fields "1.5" and "2",
        /// comma delimiter and CRLF give "$XXPOS,1.5,2*hh\r\n" with the checksum on.
        /// </summary>
        public string ToFormattedString()
        {
            var delimiter = DelimiterText;
            var parts = new List<string>();
            if (HasPrefix && !string.IsNullOrEmpty(Prefix))
                parts.Add(Prefix);

            if (OutputFields != null)
            {
                foreach (var field in OutputFields)
                {
                    parts.Add(field.ToAlignedString(delimiter));
                }
            }

            var text = string.Join(delimiter, parts);
            if (AppendChecksum)
                text = NmeaSentence.AppendChecksum(text);

            return text + NewLineText;
        }

        /// <summary>
        /// Resolves the live properties of fields loaded from XML against the data sources now
        /// available. A field whose source is gone is traced and left unresolved.
        /// </summary>
        public void OnLoaded()
        {
            if (OutputFields == null)
                return;

            var pending = OutputFields.Select(f => f.DataProvider).OfType<RealTimeProperty>().Where(p => p.ObservableProperty == null).ToList();
            if (pending.Count == 0)
                return;

            var available = RealTimeObservationService.Instance.HierarchicalDataSourceObjects
                .Select(s => new HierarchicalDataSourceFormattableItems(s)).ToList();
            foreach (var provider in pending)
            {
                try
                {
                    provider.OnLoaded(available);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"Configurable output {Name}: failed to resolve a field: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// The fields keep their resolved providers, so a later OnLoaded has nothing to redo.
        /// </summary>
        public void OnUnloaded()
        {
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Name", Name ?? string.Empty),
                new XElement("HasPrefix", HasPrefix),
                new XElement("Prefix", Prefix ?? string.Empty),
                new XElement("HasDelimiter", HasDelimiter),
                new XElement("DelimiterType", DelimiterType),
                new XElement("Delimiter", Delimiter ?? string.Empty),
                new XElement("HasNewLine", HasNewLine),
                new XElement("NewLineType", NewLineType),
                new XElement("AppendChecksum", AppendChecksum));

            var fields = new XElement("Fields");
            if (OutputFields != null)
            {
                foreach (var field in OutputFields)
                {
                    fields.Add(field.ToXElement("Field"));
                }
            }
            element.Add(fields);
            return element;
        }

        /// <summary>
        /// Reads what ToXElement writes; absent settings keep their current values. A field that
        /// fails to load is traced and skipped.
        /// </summary>
        public void FromXElement(XElement element)
        {
            Name = element.GetAttributeValue("Name", Name);
            HasPrefix = element.GetElementValue("HasPrefix", HasPrefix);
            Prefix = (string)element.Element("Prefix") ?? Prefix;
            HasDelimiter = element.GetElementValue("HasDelimiter", HasDelimiter);
            DelimiterType = element.GetElementValue("DelimiterType", DelimiterType);
            Delimiter = (string)element.Element("Delimiter") ?? Delimiter;
            HasNewLine = element.GetElementValue("HasNewLine", HasNewLine);
            NewLineType = element.GetElementValue("NewLineType", NewLineType);
            AppendChecksum = element.GetElementValue("AppendChecksum", AppendChecksum);

            var fieldsElement = element.Element("Fields");
            if (fieldsElement != null)
            {
                var fields = new List<DataFormatter>();
                foreach (var fieldElement in fieldsElement.Elements("Field"))
                {
                    try
                    {
                        var field = DataFormatterFactory.Create(fieldElement);
                        if (field != null)
                            fields.Add(field);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"Configurable output {Name}: failed to load a field: {ex.Message}");
                    }
                }
                OutputFields = fields;
            }
        }
    }
}
