/*
 * Reads cable body rows from a delimited text file into CableBodyItem objects. The import settings
 * give the delimiter, the header rows, the culture and an ordered list of field definitions. Each
 * definition parses the token at its position, and the parsed values are then picked out by tag
 * name to fill an item.
 */
using ElleVo.Common;
using ElleVo.Common.CsvParser;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.DitGo.ViewModels.Converters;
using ElleVo.ConnectionService.DitGo.Models;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Models;
using ElleVo.Maps;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElleVo.Common.Units;

#nullable  enable

namespace ElleVo.ConnectionService.DitGo.ViewModels.Converters
{
    internal static class CableDataImporterText
    {
        #region Private Methods

        private static List<CableBodyItem> TestThis(ImportSettings settings, string filename)
        {
            // Create a list to store the data read from file
            var data = new List<CableBodyItem>();

            var parserOptions = new Options
            {
                SkipHeader = settings.HeaderRowCount > 0,
                HeaderRowCount = settings.HeaderRowCount,
                FieldDelimiter = settings.GetDelimeterChar()
            };

            // Match the field order with a field index in the text file rows...
            var fields = FieldDefFactory.CreatedDefinitions(settings.FieldDefinitions).ToList();
            var cultureInfo = settings.CultureInfo;
            var lookup = new Dictionary<string, object>();

            foreach (var tokenizedRow in CsvParserExtensions.ParseCsv(filename, parserOptions))
            {
                // Rows with fewer tokens than defined fields are skipped; tokens beyond the field
                // count are ignored.
                if (tokenizedRow.Tokens.Length < fields.Count)
                {
                    continue;
                }

                for (var i = 0; i < fields.Count; i++)
                {
                    // Fields map to tokens by position and values are stored under each field's
                    // Tag, so a later field with the same tag overwrites an earlier one.
                    lookup[fields[i].Tag] = fields[i].ParseField(tokenizedRow.Tokens[i], cultureInfo);
                }

                // The dictionary is reused across rows, but each row rewrites every defined tag,
                // so no parsed value carries over from a previous row.
                lookup.TryGetValue("ID", out var id);
                lookup.TryGetValue("Item Type", out var itemType);
                lookup.TryGetValue("Type ID", out var typeId);
                lookup.TryGetValue("Category", out var category);
                lookup.TryGetValue("Cable Distance", out var cableDistace);

                // Tags that are absent or parsed to a non-string give empty text. A null distance
                // gives Length.Empty, while a distance value of another type makes the cast throw.
                data.Add(new()
                {
                    ItemId = id as string ?? string.Empty,
                    ItemType = itemType as string ?? string.Empty,
                    TypeId = typeId as string ?? string.Empty,
                    Category = category as string ?? string.Empty,
                    CableDistance = (Length?)cableDistace ?? Length.Empty,
                });
            }

            return data;
        }

        #endregion // private methods
    }
}
