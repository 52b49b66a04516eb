/*
 * Asks the user for a pipe tally text file and builds a PipeTally from it. Lines are read in
 * alternating pairs: first a pipe line, whose fourth field is a length in feet and fifth is the
 * section name, then a weld line, whose second and third fields form the stalk/weld id. Each
 * complete pair becomes one section. A line that fails to parse is skipped without changing which
 * kind of line is expected next. Returns null if the dialog is cancelled.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Pipelines.Models;
using Microsoft.Win32;

namespace ElleVo.Pipelines.PipeTallyImport
{
    internal static class ImportPipeTally
    {
        public static async Task<PipeTally> Import()
        {
            // Created before the dialog opens and discarded if the user cancels.
            var pipeTally = new PipeTally( null );
            var dialog = new OpenFileDialog
            {
                Title = "Select Tally File",
                Multiselect = false,
                InitialDirectory = Config.SharedDataProjectFolder
            };

            if ( dialog.ShowDialog() == true && dialog.FileNames.Length > 0 )
            {
                var filePath = dialog.FileName;

                var importPipeSettings = new ImportSettings();
                // The first three columns of a pipe line are read as placeholders and ignored.
                importPipeSettings.AddFieldDefinition( new DelimitedFieldDefinition( FieldType.None ) );
                importPipeSettings.AddFieldDefinition( new DelimitedFieldDefinition( FieldType.None ) );
                importPipeSettings.AddFieldDefinition( new DelimitedFieldDefinition( FieldType.None ) );
                importPipeSettings.AddFieldDefinition( new DelimitedFieldDefinition( FieldType.FeetLength ) { UnitName = "Foot", Name = "Length" } );
                importPipeSettings.AddFieldDefinition( new DelimitedFieldDefinition( FieldType.String ) { Name = "Name" } );

                var importWeldSettings = new ImportSettings();
                // The first column of a weld line is ignored; the second is the stalk and the
                // third is the weld.
                importWeldSettings.AddFieldDefinition( new DelimitedFieldDefinition( FieldType.None ) );
                importWeldSettings.AddFieldDefinition( new DelimitedFieldDefinition( FieldType.String ) { Name = "Stalk" } );
                importWeldSettings.AddFieldDefinition( new DelimitedFieldDefinition( FieldType.String ) { Name = "Weld" } );

                pipeTally.Name = Path.GetFileName( filePath );
                using ( StreamReader sr = new StreamReader( filePath ) )
                {
                    // False means the next line should be a pipe line; true means a weld line is
                    // expected to finish the current section.
                    bool isWeld = false;
                    PipeTallySection section = new PipeTallySection( pipeTally );
                    while ( !sr.EndOfStream )
                    {
                        var line = await sr.ReadLineAsync();

                        if ( isWeld )
                        {
                            try
                            {
                                var fields = ImportHelpers.ParseLine( line, importWeldSettings );

                                // For example, with "12" as the second field and "W3" as the
                                // third, the id becomes "12-W3".
                                section.StalkWeldId = fields[1].Field.GetStringValue() + "-" + fields[2].Field.GetStringValue();
                                isWeld = false;
                                // A section is added only after its weld line, and then a fresh
                                // section is started for the next pair.
                                pipeTally.Sections.Add( section );
                                section = new PipeTallySection( pipeTally );
                            }
                            catch { }
                        }
                        else
                        {
                            try
                            {
                                var fields = ImportHelpers.ParseLine( line, importPipeSettings );
                                // If the field is not a StringField<Length>, the as-cast yields
                                // null and the call throws, so the line is skipped.
                                section.OriginalLengthOfSection = (fields[3].Field as StringField<Length>).GetValue();
                                section.Name = fields[4].Field.GetStringValue();
                                // Set only after both fields were read. If reading the name fails,
                                // the length is kept but the next pipe line overwrites it.
                                isWeld = true;
                            }
                            catch { }
                        }
                    }

                    // ending weld
                    if ( isWeld )
                    {
                        // A last pipe line with no weld line after it still becomes a section,
                        // marked as the end of the pipe.
                        section.StalkWeldId = "End of pipe";
                        pipeTally.Sections.Add( section );
                    }
                }

                return pipeTally;
            }

            // Reached when the user cancels or no file was selected.
            return null;
        }
    }
}
