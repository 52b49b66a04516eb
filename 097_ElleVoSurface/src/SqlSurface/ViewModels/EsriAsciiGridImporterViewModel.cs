/*
 * Adapts ESRI ASCII grid files to the importer-selection base class. After a file is chosen it
 * opens the file with EsriAsciiGridImporter to read its grid spacing and sets IsValid by whether
 * that succeeded, and CreateImporter opens a new importer on the same file for the actual import.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

using ElleVo.Surface.SqlSurface.Models;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    internal class EsriAsciiGridImporterViewModel : DtmImporterViewModel
    {
        protected override string OpenFileTitle => "Select ESRI ASCII grid file";

        protected override string OpenFileFilter => "ESRI ASCII Grid Files|*.asc;*.txt;";

        public override void OnFileSelected()
        {
            IsValid = string.IsNullOrEmpty(Filename) == false;

            try
            {
                var importer = new EsriAsciiGridImporter(new StreamReader(Filename));

                GridSpacing = importer.GridSpacing;
                IsValid = true;
            }
            catch (Exception ex)
            {
                // Any error while opening or reading the file marks the choice invalid and only
                // traces the message.
                IsValid = false;
                Trace.WriteLine(ex.Message);
            }
        }

        public override IPoint3DImporter CreateImporter()
        {
            return new EsriAsciiGridImporter(new StreamReader(Filename));
        }
    }
}
