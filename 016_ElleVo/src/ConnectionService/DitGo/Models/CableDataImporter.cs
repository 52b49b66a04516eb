/*
 * Loads cable body items from an import file by defining six fixed columns, letting the user
 * adjust the import settings in a dialog and running the shared importer. Settings are read from a
 * project config file before the dialog and written back only after the user confirms. Each
 * imported line becomes a CableBodyItem, and lines without a valid cable distance are dropped. A
 * cancelled dialog or an empty import returns null rather than an empty list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.DitGo.ViewModels;
using ElleVo.Framework;

namespace ElleVo.ConnectionService.DitGo.Models
{
	internal class CableDataImporter
	{

		/// <summary>
		/// The same constants name the import columns in the settings and look up the fields on
		/// each parsed line, so renaming one changes both sides together.
		/// </summary>
		internal const string FieldNameId = "ID";
		internal const string FieldNameItemType = "Item Type";
		internal const string FieldNameTypeId = "Type ID";
		internal const string FieldNameCableDistance = "Cable Distance";
		internal const string FieldNameCategory = "Category";
		internal const string FieldNameIgnore = "Ignore";

		private static string ConfigFileName => Path.Combine(ElleVo.Common.Config.LocalConfigProjectFolder, "DitgoImportConfig.xml");

		public static async Task<List<CableBodyItem>> LoadCableBodyItemsAsync(string filename)
		{
			// Get field definitions
			var settings = new ImportSettings
			{
				Types = new[]
				{
					new FieldDefinitionDataType {FieldType = FieldType.String, Name = FieldNameId},
					new FieldDefinitionDataType {FieldType = FieldType.String, Name = FieldNameItemType},
					new FieldDefinitionDataType {FieldType = FieldType.String, Name = FieldNameTypeId},
					new FieldDefinitionDataType {FieldType = FieldType.Length, Name = FieldNameCableDistance},
					new FieldDefinitionDataType {FieldType = FieldType.String, Name = FieldNameCategory},
					new FieldDefinitionDataType {FieldType = FieldType.String, Name = FieldNameIgnore}
				}
			};

			// Loading before the dialog prefills the user's previous column choices.
			settings.LoadFromFile(ConfigFileName);
			var dialogResult = DialogHelper.ShowDialog(new ImportCableDataViewModel(settings), null,
				new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } });
			// Both false and null (dialog closed without a choice) count as cancel, and the
			// settings are then not saved.
			if (dialogResult != true)
			{
				return null;
			}
			
			// Saving only after confirmation keeps cancelled edits out of the config file.
			settings.SaveToFile(ConfigFileName);

			// Load the actual file
			var fileResult = await ImportHelpers.Import(filename, settings, false);
			// A null or empty import both yield null, so callers must check for null rather than
			// for an empty list.
			if (fileResult != null && fileResult.Any())
			{
				return ParseLines(fileResult).ToList();
			}

			return null;
		}

		public static IEnumerable<CableBodyItem> ParseLines(List<List<FieldDefinition>> fileResult)
		{
			// The sequence is lazy, so lines are parsed only when it is enumerated, as the ToList
			// in LoadCableBodyItemsAsync does.
			return fileResult.Select(ParseCableBodyItem).Where(item => item != null);
		}

		private static CableBodyItem ParseCableBodyItem(List<FieldDefinition> line)
		{
			if (line == null)
			{
				return null;
			}

			var idFieldDefinition = line.FirstOrDefault(s => s.Name == FieldNameId);
			var itemTypeFieldDefinition = line.FirstOrDefault(s => s.Name == FieldNameItemType);
			var typeIdDefinition = line.FirstOrDefault(s => s.Name == FieldNameTypeId);
			var cableDistanceFieldDefinition = line.FirstOrDefault(s => s.Name == FieldNameCableDistance);
			var categoryDefinition = line.FirstOrDefault(s => s.Name == FieldNameCategory);
			// A missing distance column, or a field that is not a Length field, becomes
			// Length.Invalid, and the line is then skipped.
			var distance = (cableDistanceFieldDefinition?.Field as StringField<Length>)?.Value ?? Length.Invalid;

			if (!distance.IsValid)
			{
				return null;
			}

			var result = new CableBodyItem
			{
				ItemId = (idFieldDefinition?.Field as StringField<string>)?.Value ?? string.Empty,
				ItemType = (itemTypeFieldDefinition?.Field as StringField<string>)?.Value ?? string.Empty,
				TypeId = (typeIdDefinition?.Field as StringField<string>)?.Value ?? string.Empty,
				CableDistance = distance,
				Category = (categoryDefinition?.Field as StringField<string>)?.Value ?? string.Empty
			};

			// A distance that is valid but empty also marks ActualDistance as empty; otherwise
			// ActualDistance keeps whatever CableBodyItem sets by default.
			if (result.CableDistance.IsEmpty)
			{
				result.ActualDistance = Length.Empty;
			}

			return result;
		}
	}
}
