/*
 * Holds the column layout and start line used to import sound velocity profile files, plus
 * in-memory profile details. The constructor supplies default field types, a tab delimiter and
 * three field definitions. TryLoad and TrySave read and write the import layout to a fixed file in
 * the local working project folder, using the root element "SvpImportSettings". Both swallow every
 * exception, so a missing or unreadable file leaves the defaults in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.Models
{
    class SvImportSettings
    {
        private const string DefaultConfigFileName = "SvpImportSettings.xml";

        private static string DefaultConfigFilePath => Path.Combine(ElleVo.Common.Config.LocalWorkingProjectFolder, DefaultConfigFileName);

        public SvImportSettings()
        {
            // Ten selectable field types are listed. "Obs Sound Velocity" and "Calc Sound
            // Velocity" both map to FieldType.SoundVelocity and differ only by name.
            Settings = new ImportSettings
            {
                Types = new List<FieldDefinitionDataType>
                {
                    new FieldDefinitionDataType {FieldType = FieldType.Empty, Name = "Empty"},
                    new FieldDefinitionDataType {FieldType = FieldType.DateTime, Name = "Date/Time"},
                    new FieldDefinitionDataType {FieldType = FieldType.Pressure, Name = "Pressure"},
                    new FieldDefinitionDataType {FieldType = FieldType.Depth, Name = "Depth"},
                    new FieldDefinitionDataType {FieldType = FieldType.SoundVelocity, Name = "Obs Sound Velocity"},
                    new FieldDefinitionDataType {FieldType = FieldType.SoundVelocity, Name = "Calc Sound Velocity"},
                    new FieldDefinitionDataType {FieldType = FieldType.Density, Name = "Density"},
                    new FieldDefinitionDataType {FieldType = FieldType.Temperature, Name = "Temperature"},
                    new FieldDefinitionDataType {FieldType = FieldType.Conductivity, Name = "Conductivity"},
                    new FieldDefinitionDataType {FieldType = FieldType.Salinity, Name = "Salinity"}
                },
                Delimiter = Delimiter.Tab
            };
            // The default column order is Empty, then observed sound velocity in m/s, then depth
            // in m.
            Settings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Empty)
            {
                Name = "Empty"
            }
            );
            Settings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.SoundVelocity)
            {
                Name = "Obs Sound Velocity",
                UnitName = "m/s"
            }
            );
            Settings.FieldDefinitions.Add(new DelimitedFieldDefinition(FieldType.Depth)
            {
                Name = "Depth",
                UnitName = "m"
            }
            );
        }

        /// <summary>
        /// Only the import layout and StartLine are written. The profile properties below are not
        /// saved.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                Settings.ToXElement("ImportSettings"),
                new XElement("StartLine", StartLine));
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every setting unchanged. This is what TryLoad relies on when
            // the document has no content to read.
            if (element == null)
                return;

            Settings.FromXElement(element.Element("ImportSettings"));
            // A missing StartLine element keeps the current value, which is 0 for a new instance.
            StartLine = (int?)element.Element("StartLine") ?? StartLine;
        }

        /// <summary>
        /// Any failure to load, such as a missing file or bad XML, is ignored, and the constructor
        /// defaults stay in use.
        /// </summary>
        public void TryLoad()
        {
            try
            {
                XDocumentHelper.LoadDocument(DefaultConfigFilePath, "SvpImportSettings", FromXElement);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Save failures are ignored, so the caller cannot tell whether the file was written.
        /// </summary>
        public void TrySave()
        {
            try
            {
                XDocumentHelper.SaveDocument(DefaultConfigFilePath,
                    new XComment("Example Suite SVP Import Settings"),
                    ToXElement("SvpImportSettings"));
            }
            catch (Exception)
            {
            }
        }

        public ImportSettings Settings { get; set; }
        public int StartLine { get; set; }

        /// <summary>
        /// The properties from here down are neither written by ToXElement nor read by
        /// FromXElement, so they exist only in memory.
        /// </summary>
        public string Name { get; set; }
        public Geographic2D Location { get; set; }
        public DateTime TimeStampUtc { get; set; }
        public Length MaximumDepth { get; set; }
        public Length NewMaximumDepth { get; set; }
        public Speed MaximumDepthSv { get; set; }
        public Speed CalculatedSv { get; set; }
        public Temperature NominalTemperature { get; set; }
        public double NominalSalinity { get; set; }
    }
}
