using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.TextFile;

namespace ElleVo.Common
{
    /// <summary>
    /// Import Settings class for the dorneTia application
    /// </summary>
    public class ImportSettingsEx
    {
        /// <summary>
        /// Only FieldDefinitions is created here. FixedFields and CultureInfo stay null until they
        /// are assigned.
        /// </summary>
        public ImportSettingsEx()
        {
            this.FieldDefinitions = new List<FieldDefinition>();
        }

        /// <summary>
        /// Writes only an empty element with the given name. None of the properties are serialized
        /// here.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name);
        }
        /// <summary>
        /// Field definitions/new format
        /// </summary>
        public List<FieldDefinition> FieldDefinitions { get; set; }

        /// <summary>
        /// Culture for conversions
        /// </summary>
        public CultureInfo CultureInfo { get; set; }

        /// <summary>
        /// Field delimiter type/ascii or other
        /// </summary>
        public FieldDelimiterType FieldDelimiterType { get; set; }

        /// <summary>
        /// Field delimiter/tab, comma, space
        /// </summary>
        public Common.TextFile.FieldDelimiter FieldDelimiter { get; set; }

        /// <summary>
        /// Other field delimiter.. could be pipe
        /// </summary>
        public char FieldDelimiterOther { get; set; }

        /// <summary>
        /// Removes empty entries when splitting a line
        /// </summary>
        public bool RemoveEmptyEntries { get; set; }

        /// <summary>
        /// Gets or sets the fixed fields.
        /// </summary>
        /// <value>
        /// The fixed fields.
        /// </value>
        public IList<FixedField> FixedFields { get; set; }

        /// <summary>
        /// Gets the header row option.
        /// </summary>
        /// <value>
        /// The header row option.
        /// </value>
        public HeaderRowOption HeaderRowOption { get; set; }

        /// <summary>
        /// Gets or sets the number of the fixed number of header rows.
        /// </summary>
        /// <value>
        /// The number of the fixed number of header rows.
        /// </value>
        public int FixedNumberOfHeaderRows { get; set; }

        /// <summary>
        /// Gets the header row prefix.
        /// </summary>
        /// <value>
        /// The header row prefix.
        /// </value>
        public char HeaderRowPrefix { get; set; }

        /// <summary>
        /// Gets the data row option.
        /// </summary>
        /// <value>
        /// The data row option.
        /// </value>
        public DataRowOption DataRowOption { get; set; }

        /// <summary>
        /// Gets the data row prefix.
        /// </summary>
        /// <value>
        /// The data row prefix.
        /// </value>
        public char DataRowPrefix { get; set; }

        /// <summary>
        /// Gets delimiter
        /// </summary>
        /// <returns></returns>
        public char GetDelimiter()
        {
            // Maps the delimiter setting to the character used for splitting. Other returns
            // FieldDelimiterOther as it is, even when it was never set and is '\0'.
            switch (this.FieldDelimiter)
            {
                case Common.TextFile.FieldDelimiter.Comma:
                {
                    return ',';
                }
                case Common.TextFile.FieldDelimiter.Tab:
                {
                    return '\t';
                }

                case Common.TextFile.FieldDelimiter.Space:
                {
                    return ' ';
                }

                case Common.TextFile.FieldDelimiter.Semicolon:
                {
                    return ';';
                }

                case Common.TextFile.FieldDelimiter.Other:
                {
                    return this.FieldDelimiterOther;
                }

                // None returns '\0' as a marker meaning no delimiter, not an actual separator.
                case Common.TextFile.FieldDelimiter.None:
                {
                    return '\0';
                }

                // Any enum value not handled above, for example one cast from an integer, throws.
                default:
                    throw new ArgumentOutOfRangeException();

            }
        }

        /// <summary>
        /// Sets the field definition type for all field definitions
        /// </summary>
        /// <param name="newType">field definition type</param>
        public void SetFieldDefinitionType(FieldDefinitionType newType)
        {
            // Unlike ImportSettings, this assigns a new list, so references to the old list keep
            // the old definitions.
            var newFieldDefinitions = this.FieldDefinitions.Select(i => FieldDefinitionFactory.CreateFromOther(newType, i)).ToList();
            this.FieldDefinitions = newFieldDefinitions;
        }

        /// <summary>
        /// Adds a field definition
        /// </summary>
        /// <param name="fd">fieldd definition</param>
        public void AddFieldDefinition(FieldDefinition fd)
        {
            this.FieldDefinitions.Add(fd);
        }

        /// <summary>
        /// Clears current field definitions
        /// </summary>
        public void ClearFieldDefinitions()
        {
            if (this.FieldDefinitions != null)
            {
                this.FieldDefinitions.Clear();
            }
        }

        /// <summary>
        /// Removes the last field definition
        /// </summary>
        public void RemoveLastFieldDefinition()
        {
            if (this.FieldDefinitions.Any())
            {
                FieldDefinition last = this.FieldDefinitions.Last();
                this.FieldDefinitions.Remove(last);
            }
        }

        /// <summary>
        /// Removes a field definition
        /// </summary>
        /// <param name="fd">field definition</param>
        public void RemoveFieldDefinition(FieldDefinition fd)
        {
            if (this.FieldDefinitions.Any())
            {
                this.FieldDefinitions.Remove(fd);
            }
        }
    }
}
