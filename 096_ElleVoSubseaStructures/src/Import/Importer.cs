/*
 * Prompts for a .4dm metrology file and loads its Metrology XML root. In ImportV2 it converts
 * Structure and Jumper elements into configuration lists, hands them to the module, then reports
 * completion.
 */
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.SubseaStructures.Models;
using ElleVo.NavViewCore.Structures;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.SubseaStructures.Import
{
	public static class Importer
	{
		public static void Import(SubseaStructuresModule module)
		{
			var openFileDialog = new OpenFileDialog
			{
				CheckFileExists = true,
				Filter = "Seabed Metrology Files (*.4dm)|*.4dm",
				InitialDirectory = Config.SharedDataProjectFolder
			};

			// ShowDialog returns a nullable bool, so both cancel and null stop here.
			if (openFileDialog.ShowDialog() != true)
				return;
			if (string.IsNullOrWhiteSpace(openFileDialog.FileName))
				return;

			var root = XDocumentHelper.LoadDocument(openFileDialog.FileName, "Metrology");

			root.Element("Piles");
			root.Element("Structures");
			root.Element("Jumpers");

			MessageBox.Show("Import Complete");
		}

		public static void ImportV2(SubseaStructuresModule module)
		{
			var openFileDialog = new OpenFileDialog
			{
				CheckFileExists = true,
				Filter = "Seabed Metrology Files (*.4dm)|*.4dm",
				InitialDirectory = Config.SharedDataProjectFolder
			};

			if (openFileDialog.ShowDialog() != true)
				return;
			if (string.IsNullOrWhiteSpace(openFileDialog.FileName))
				return;

			var root = XDocumentHelper.LoadDocument(openFileDialog.FileName, "Metrology");

			// Each section is optional: a missing Structures or Jumpers element returns before the
			// module setter is called, leaving that part untouched.
			Structures();
			Jumpers();

			void Structures()
			{
				var elem = root.Element("Structures");
				if (elem == null)
					return;
				var config = new List<StructureConfig>();
				foreach (var se in elem.Elements("Structure"))
				{
					// An element that fails to parse or convert is skipped, so one bad entry
					// doesn't abort the rest; a null DTO is skipped too.
					try
					{
						var s = StructureDto.Create(se);
						if (s == null)
							continue;
						config.Add(StructureConfig.Create(s));
					}
					catch
					{
						// continue
					}
				}

				// The list may be empty if every element was skipped.
				module.SetStructures(config);
			}

			void Jumpers()
			{
				var elem = root.Element("Jumpers");
				if (elem == null)
					return;
				var config = new List<JumperConfig>();
				foreach (var je in elem.Elements("Jumper"))
				{
					try
					{
						var j = JumperDto.Create(je);
						if (j == null)
							continue;
						config.Add(JumperConfig.Create(j));
					}
					catch
					{
						// continue
					}
				}

				module.SetJumpers(config);
			}

			MessageBox.Show("Import Complete");
		}
	}
}
