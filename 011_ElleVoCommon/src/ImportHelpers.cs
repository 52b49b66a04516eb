/*
 * Turns lines of a text file into lists of FieldDefinition values according to import settings.
 * The Import overload that takes ImportSettings chooses a path: delimited settings go through the
 * CSV tokenizer in ImportCsv and then ParseDelimitedLine, while other settings are read line by
 * line, filtered by header count and line prefix, and passed to ParseLine or ParseLine2. ParseLine
 * and ParseLine2 pick the delimited or fixed-length parser from SelectedFieldDefinitionType. The
 * parsers turn each configured definition into a new one through FieldDefinitionFactory before
 * filling it with text from the line. The position helpers then read a parsed row back into a
 * Geographic2D or Projected2D.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.CsvParser;
using ElleVo.Common.TextFile;
using System.IO;
using System.Threading.Tasks;
using ElleVo.Common.Units;

namespace ElleVo.Common
{
    /// <summary>
    /// Static class to import and process lines with Import Settings
    /// </summary>
    public static class ImportHelpers
    {
        /// <summary>
        /// Gets the string for a delmited line of data
        /// </summary>
        /// <param name="line">line</param>
        /// <param name="delimiter">delimiter</param>
        /// <returns>string for a delmited line of data</returns>
        public static string[] SplitLine(string line, char delimiter)
        {
            string[] lineList = null;
            // Space and tab runs collapse because empty entries are dropped, so "a   b" splits
            // into two parts. Any other delimiter keeps empty entries so that column positions
            // hold, and "a,,b" gives three parts with an empty middle one.
            if (delimiter == ' ' || delimiter == '\t')
            {
                lineList = line.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                lineList = line.Split(new[] { delimiter });
            }

            return lineList;
        }

        /// <summary>
        /// Gets the delimiter
        /// </summary>
        /// <param name="input">delimiter enumeration</param>
        /// <param name="customDelimiter">custom delimiter</param>
        /// <returns>delimiter character</returns>
        public static char GetDelimeterChar(Delimiter input, string customDelimiter)
        {
            // Space is the fallback. Delimiter.Space and any value not matched below return ' ',
            // as does Custom with a null or empty custom string.
            char result = ' ';
            if (input == Delimiter.Comma)
            {
                result = ',';
            }
            else if (input == Delimiter.Tab)
            {
                result = '\t';
            }
            else if (input == Delimiter.Custom)
            {
                // Only the first character of the custom string is used, so "|;" yields '|'.
                if (customDelimiter != null && customDelimiter.Length > 0)
                    result = customDelimiter.ToCharArray().First();
            }

            return result;
        }

        /// <summary>
        /// Parses a data line from import settings
        /// </summary>
        /// <param name="line">line</param>
        /// <param name="settings">import settings</param>
        /// <returns>field definitions parsed from the line or empty list if parsing issues</returns>
        public static List<FieldDefinition> ParseLine(string line, ImportSettings settings)
        {

            // This empty list is returned when the settings type matches neither case, or when
            // parsing throws; the exception message is only written to the trace.
            List<FieldDefinition> results = new List<FieldDefinition>();
            try
            {
                switch (settings.SelectedFieldDefinitionType)
                {
                    case FieldDefinitionType.Delimited:
                    {
                        char delimiter = ImportHelpers.GetDelimeterChar(settings.Delimiter, settings.CustomDelimiter);
                        // A null from ParseDelimitedLine, which it returns for a line with too few
                        // parts, passes straight through to the caller.
                        return ParseDelimitedLine(SplitLine(line, delimiter), settings);
                    }

                    case FieldDefinitionType.FixedLength:
                    {
                        return ParseFixedLengthLine(line, settings);
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return results;
        }

        /// <summary>   Parses a delimited data line from import settings. </summary>
        ///
        /// <param name="fields">       The fields. </param>
        /// <param name="settings">     The import settings. </param>
        ///
        /// <returns>
        /// The field definitions parsed from the line or null if parsing issues.
        /// </returns>
        public static List<FieldDefinition> ParseDelimitedLine(string[] fields, ImportSettings settings)
        {
            // index walks the split parts. After a Latitude or Longitude merge it also skips the
            // parts that were joined, so it can run ahead of the definition count.
            int index = 0;//offset for lineheader

            List<FieldDefinition> results = new List<FieldDefinition>();
            // The count check treats each definition as one part. Definitions whose unit name
            // holds commas need extra parts, which the check inside the loop handles. With three
            // definitions, a two-part line returns null here.
            if (fields.Length + index >= settings.FieldDefinitions.Count)
            {
                foreach (FieldDefinition fd in settings.FieldDefinitions)
                {
                    // The line's value is placed on the definition returned by CreateFromOther,
                    // not on fd from the settings.
                    DelimitedFieldDefinition delimField = FieldDefinitionFactory.CreateFromOther(FieldDefinitionType.Delimited, fd) as DelimitedFieldDefinition;
                    if (fd.Name.Equals("Latitude") || fd.Name.Equals("Longitude"))
                    {
                        // Only definitions named exactly Latitude or Longitude whose UnitName
                        // contains commas span several parts, and each comma adds one part. With
                        // two commas and parts ["12","30","15.5",...] at index 0, parts 0 to 2 are
                        // joined with spaces into "12 30 15.5", which is stored at part 2, and
                        // index becomes 2 before the value is set.
                        if (fd.UnitName.Contains(','))
                        {
                            int numberOfCommas = fd.UnitName.Count(x => x == ',');
                            // The joined text is copied to the last part and index moves past the
                            // parts that were merged. A line without enough parts returns null.
                            if (index + numberOfCommas >= fields.Length)
                            {
                                return null;
                            }
                            for (int j = 1; j <= numberOfCommas; j++)
                            {
                                // The merge writes into the caller's array, so the tokens passed
                                // in are altered after the call.
                                fields[index] = fields[index] + " " + fields[index + j];
                            }
                            fields[index + numberOfCommas] = fields[index];
                            index += numberOfCommas;
                        }
                    }
                    if (delimField != null)
                    {
                        delimField.SetFieldString(fields[index]);
                        results.Add(delimField);
                    }
                    // index advances once per definition even when CreateFromOther gives no
                    // delimited definition, so that part is skipped rather than given to the next
                    // definition.
                    index++;
                }

                return results;
            }

            return null;
        }


        /// <summary>
        /// Parses a data line from import settings
        /// </summary>
        /// <param name="line">line</param>
        /// <param name="settings">import settings</param>
        /// <returns>field definitions parsed from the line or empty list if parsing issues</returns>
        public static List<FieldDefinition> ParseLine2(string line, ImportSettings settings)
        {

            List<FieldDefinition> results = new List<FieldDefinition>();
            try
            {
                switch (settings.SelectedFieldDefinitionType)
                {
                    case FieldDefinitionType.Delimited:
                        {
                            char delimiter = ImportHelpers.GetDelimeterChar(settings.Delimiter, settings.CustomDelimiter);
                            // The dispatch is the same as in ParseLine, but delimited lines go to
                            // ParseDelimitedLine2, which returns a list in every case and never
                            // null.
                            return ParseDelimitedLine2(SplitLine(line, delimiter), settings);
                        }

                    case FieldDefinitionType.FixedLength:
                        {
                            return ParseFixedLengthLine(line, settings);
                        }
                }

                return results;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return results;
        }


        private static List<FieldDefinition> ParseDelimitedLine2(string[] fields, ImportSettings settings)
        {
            // With a line prefix, the first split part is taken as the prefix and skipped, so the
            // first definition reads part 1.
            int index = settings.HasLinePrefix ? 1 : 0;     // Offset for linehe header
            int outputIndex = 0;
            List<FieldDefinition> results = new List<FieldDefinition>();
            int numberOfFields = fields.Length;
            // This runs only when the line has no more fields than the definitions, not counting
            // the prefix. Longer lines give an empty list.
            if (numberOfFields-index <= settings.FieldDefinitions.Count)
            {
                // With a prefix, four parts and five definitions, 4 - 1 = 3 passes the check.
                // Definitions one to three take parts 1 to 3, and the last two are left out, so
                // the result holds three entries.
                foreach (FieldDefinition fd in settings.FieldDefinitions)
                {
                    DelimitedFieldDefinition delimField = FieldDefinitionFactory.CreateFromOther(FieldDefinitionType.Delimited, fd) as DelimitedFieldDefinition;
                    // Definitions are filled until index reaches the end of the split fields.
                    if (delimField != null && index<numberOfFields)
                    {
                        delimField.SetFieldString(fields[index]);
                        results.Add(delimField);
                    }
                    // index advances even for a definition that is left out, so positions in the
                    // line stay aligned with positions in FieldDefinitions.
                    index++;
                    outputIndex++;
                }
            }
            return results;
        }

        /// <summary>
        /// Parses a fixed length data line from import settings
        /// </summary>
        /// <param name="line">line</param>
        /// <param name="settings">import settings</param>
        /// <returns>field definitions parsed from the line or empty list if parsing issues</returns>
        public static List<FieldDefinition> ParseFixedLengthLine(string line, ImportSettings settings)
        {
            List<FieldDefinition> results = new List<FieldDefinition>();
            // Each fixed-length definition receives the whole line, and this loop does no slicing
            // by position. Nothing here catches exceptions, so one thrown by SetFieldString
            // reaches the catch in ParseLine or ParseLine2.
            foreach (FieldDefinition fd in settings.FieldDefinitions)
            {
                FixedLengthFieldDefinition fixedField = FieldDefinitionFactory.CreateFromOther(FieldDefinitionType.FixedLength, fd) as FixedLengthFieldDefinition;
                if (fixedField != null)
                {
                    fixedField.SetFieldString(line);
                    results.Add(fixedField);
                }
            }

            return results;
        }

        public static async Task<List<List<FieldDefinition>>> Import(
            string fileName,
            ImportSettings settings, 
            bool useParseLine = true, 
            int? lineLimit = null)
        {



            // Delimited settings bypass the line loop below. ImportCsv tokenizes the file on a
            // thread-pool task, and useParseLine and lineLimit have no effect on that path.
            if (settings.SelectedFieldDefinitionType == FieldDefinitionType.Delimited)
            {
                return await Task.Run(() => ImportCsv(fileName, settings));
            }

            var dataResults = new List<List<FieldDefinition>>();
            // lineNumber counts every line read, blank ones included, so blank lines at the top
            // still use up HeaderRowCount.
            int lineNumber = 0;
            using (StreamReader reader = new StreamReader(fileName))
            {
                while (!reader.EndOfStream && (!lineLimit.HasValue || lineNumber <= lineLimit))
                {
                    string line = await reader.ReadLineAsync();
                    lineNumber++;

                    try
                    {
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            if (lineNumber <= settings.HeaderRowCount)
                            {
                                continue;
                            }

                            // The prefix filter applies only when HasLinePrefix is set and
                            // LinePrefix is non-empty. string.StartsWith with a string argument
                            // compares using the current culture.
                            if (settings.HasLinePrefix && !string.IsNullOrEmpty(settings.LinePrefix))
                            {
                                if (!line.StartsWith(settings.LinePrefix))
                                {
                                    continue;
                                }
                            }

                            // On this path the type is not Delimited. Either choice therefore
                            // reaches ParseFixedLengthLine for fixed-length settings, and any
                            // other type gives an empty list.
                            if (useParseLine)
                            {
                                List<FieldDefinition> results = ParseLine(line, settings);
                                dataResults.Add(results);
                            }
                            else
                            {
                                List<FieldDefinition> results = ParseLine2(line, settings);
                                dataResults.Add(results);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A line that throws is traced and dropped, and reading continues with the
                        // next line.
                        Trace.WriteLine(ex.Message);
                    }
                }
            }

            return dataResults;
        }

        public static async Task<List<List<FieldDefinition>>> Import(
            string fileName,
            ImportFileSettings settings,
            bool useParseLine = true,
            int? lineLimit = null)
        {

            char delimeterChar = ImportHelpers.GetDelimeterChar(settings.Delimiter, settings.CustomDelimiter);

            var dataResults = new List<List<FieldDefinition>>();
            int lineNumber = 0;
            using (StreamReader reader = new StreamReader(fileName))
            {
                // This overload has no Delimited shortcut: every line goes through ParseLine or
                // ParseLine2, and for delimited settings those split it with SplitLine.
                while (!reader.EndOfStream && (!lineLimit.HasValue || lineNumber <= lineLimit))
                {
                    string line = await reader.ReadLineAsync();
                    lineNumber++;

                    // The header count is tested before the blank-line test, so blank lines within
                    // the header rows are counted and skipped like any other header line.
                    if (lineNumber <= settings.HeaderRowCount)
                    {
                        continue;
                    }

                    // Skip lines that are not data
                    if (settings.HasLinePrefix && !string.IsNullOrEmpty(settings.LinePrefix) && !line.StartsWith(settings.LinePrefix))
                    {
                        continue;
                    }

                    try
                    {
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            if (settings.HasLinePrefix && !string.IsNullOrEmpty(settings.LinePrefix))
                            {
                                if (!line.StartsWith(settings.LinePrefix))
                                {
                                    continue;
                                }
                            }

                            if (useParseLine)
                            {
                                List<FieldDefinition> results = ParseLine(line, settings);
                                dataResults.Add(results);
                            }
                            else
                            {
                                List<FieldDefinition> results = ParseLine2(line, settings);
                                dataResults.Add(results);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }
            }

            return dataResults;
        }

        public static List<List<FieldDefinition>> ImportCsv(string fileName, ImportSettings settings)
        {
            // The header count and line prefix go to the CSV tokenizer, so header skipping and
            // prefix filtering happen there rather than in this method. SkipHeader is true
            // whenever at least one header row is set.
            IEnumerable<TokenizedRow> rows =
                fileName.ParseCsv(new Options()
                {
                    LinePrefix = settings.LinePrefix,
                    SkipHeader = settings.HeaderRowCount > 0,
                    HeaderRowCount = settings.HeaderRowCount,
                    FieldDelimiter = ImportHelpers.GetDelimeterChar(settings.Delimiter, settings.CustomDelimiter)
                });

            var dataResults = new List<List<FieldDefinition>>();

            foreach (TokenizedRow row in rows)
            {
                try
                {
                    // Each row's tokens go to ParseDelimitedLine. A row with too few tokens
                    // therefore adds a null entry to the result rather than being dropped.
                    dataResults.Add(ImportHelpers.ParseDelimitedLine(row.Tokens, settings));
                }
                catch (Exception ex)
                {
                    // When ParseDelimitedLine throws, the row is traced and left out of the
                    // result.
                    Trace.WriteLine(ex.Message);
                }
            }

            return dataResults;
        }


        /// <summary>
        /// Gets the position latitude longitude from a string of field defintiions
        /// </summary>
        /// <param name="fields">List<FieldDefinition></param>
        /// <returns>Geographic2D location</returns>
        public static Geographic2D GetPositionFromLatLon(List<FieldDefinition> fields)
        {
            // The first field of each type is used, and later fields of the same type are ignored.
            FieldDefinition fdLat = fields.FirstOrDefault(s => s.FieldType == FieldType.Latitude);
            FieldDefinition fdLon = fields.FirstOrDefault(s => s.FieldType == FieldType.Longitude);

            // Null is returned when either field is missing or when its Value is not a Latitude or
            // a Longitude respectively.
            if (fdLat != null && fdLon != null)
            {
                if (fdLat.Value is Latitude)
                {
                    Latitude lat = (Latitude)fdLat.Value;
                    if (fdLon.Value is Longitude)
                    {
                        Longitude lon = (Longitude)fdLon.Value;
                        return new Geographic2D(lat, lon);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the position northing easting from a string of field defintiions
        /// </summary>
        /// <param name="fields">List<FieldDefinition></param>
        /// <returns>Projected2D location</returns>
        public static Projected2D GetPositionFromEastingNorthing(List<FieldDefinition> fields)
        {
            // fdLat holds the Northing field and fdLon the Easting field, whatever the names say.
            FieldDefinition fdLat = fields.FirstOrDefault(s => s.FieldType == FieldType.Northing);
            FieldDefinition fdLon = fields.FirstOrDefault(s => s.FieldType == FieldType.Easting);

            if (fdLat != null && fdLon != null)
            {
                if (fdLat.Value is Length)
                {
                    Length lat = (Length)fdLat.Value;
                    if (fdLon.Value is Length)
                    {
                        Length lon = (Length)fdLon.Value;
                        // Projected2D receives the easting first and the northing second.
                        return new Projected2D(lon, lat);
                    }
                }
            }

            return null;
        }
    }
}
