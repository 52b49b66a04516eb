/*
 * Describes a text file layout: delimited or fixed width, the delimiter, the fixed column list,
 * how header rows are recognised and whether data rows carry a prefix. The line parsers and
 * writers keep a reference to the schema and read its properties on each call. The copy
 * constructor and Equals let a caller take a snapshot of a schema and compare against it later.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.TextFile {
    public class TextFileSchema : IEquatable<TextFileSchema> {
        /// <summary>
        /// Copies every setting. FixedFields gets a new list of new FixedField objects, so editing
        /// the copy's columns leaves the original untouched.
        /// </summary>
        public TextFileSchema(TextFileSchema other) {
            FieldDelimiterType = other.FieldDelimiterType;
            FieldDelimiter = other.FieldDelimiter;
            FieldDelimiterOther = other.FieldDelimiterOther;
            RemoveEmptyEntries = other.RemoveEmptyEntries;
            FixedFields = new List<FixedField>(other.FixedFields.Select(i => new FixedField(i)));
            HeaderRowOption = other.HeaderRowOption;
            FixedNumberOfHeaderRows = other.FixedNumberOfHeaderRows;
            HeaderRowPrefix = other.HeaderRowPrefix;
            DataRowOption = other.DataRowOption;
            DataRowPrefix = other.DataRowPrefix;
            IncludeHeaderOnOutput = other.IncludeHeaderOnOutput;
        }

        /// <summary>
        /// The defaults describe a comma-delimited file with one header row, '#' as the header
        /// prefix and '$' as the data row prefix.
        /// </summary>
        public TextFileSchema() {
            FieldDelimiterType = FieldDelimiterType.Delimited;
            FieldDelimiter = FieldDelimiter.Comma;
            FixedFields = new List<FixedField>();
            HeaderRowOption = HeaderRowOption.FixedNumberOfRows;
            FixedNumberOfHeaderRows = 1;
            HeaderRowPrefix = '#';
            DataRowPrefix = '$';
            IncludeHeaderOnOutput = true;
        }

        public FieldDelimiterType FieldDelimiterType { get; set; }
        public FieldDelimiter FieldDelimiter { get; set; }
        public char FieldDelimiterOther { get; set; }
        public bool RemoveEmptyEntries { get; set; }
        public IList<FixedField> FixedFields { get; set; } 
        public HeaderRowOption HeaderRowOption { get; set; }
        public int FixedNumberOfHeaderRows { get; set; }
        public char HeaderRowPrefix { get; set; }
        public DataRowOption DataRowOption { get; set; }
        public bool IncludeHeaderOnOutput { get; set; }
        public char DataRowPrefix { get; set; }


        /// <summary>
        /// Maps the delimiter choice to the single character used by the delimited line parser and
        /// writer. None maps to the NUL character, so the parser keeps each line as one field
        /// unless it contains NUL, and the writer joins fields with NUL.
        /// </summary>
        public char GetDelimiter() {
            switch (FieldDelimiter) {
                case FieldDelimiter.Comma: return ',';
                case FieldDelimiter.Tab: return '\t';
                case FieldDelimiter.Space: return ' ';
                case FieldDelimiter.Semicolon: return ';';
                case FieldDelimiter.Other: return FieldDelimiterOther;
                case FieldDelimiter.None: return '\0';
                default: throw new ArgumentOutOfRangeException();
            }
        }

        public bool Equals(TextFileSchema other) {
            if (other is null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            // All eleven settings are compared. FixedFields is compared in order with
            // SequenceEqual, using FixedField's own equality.
            return 
                this.FieldDelimiterType == other.FieldDelimiterType &&
                this.FieldDelimiter == other.FieldDelimiter &&
                this.IncludeHeaderOnOutput == other.IncludeHeaderOnOutput &&
                this.FieldDelimiterOther == other.FieldDelimiterOther &&
                this.RemoveEmptyEntries == other.RemoveEmptyEntries &&
                this.FixedFields.SequenceEqual(other.FixedFields) && 
                this.HeaderRowOption == other.HeaderRowOption && 
                this.FixedNumberOfHeaderRows == other.FixedNumberOfHeaderRows && 
                this.HeaderRowPrefix == other.HeaderRowPrefix && 
                this.DataRowOption == other.DataRowOption && 
                this.DataRowPrefix == other.DataRowPrefix;
        }
    }
}
