/*
 * Keeps import settings keyed by a string and stores them as XML in the machine-scoped isolated
 * store for the current domain. The constructor creates the empty dictionary and then loads the
 * config, passing the root element to FromXElement. SaveConfig goes the other way through
 * ToXElement, which writes one ImportSetting element per entry with its key as an attribute.
 * ImportFromFileAsync asks the user for one or more files and, when any are chosen, assigns a
 * fixed list of field types to the settings for the given key, creating that entry if needed. Load
 * and save failures are only traced, never thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using Microsoft.Win32;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    public class GeodeticFileParser
    {
        #region Fields

        /// <summary>
        /// Relative name of the config file inside the isolated store; SaveConfig and LoadConfig
        /// fall back to it when called without a path.
        /// </summary>
        string ConfigFilePath = "RouteImporter.xml";

        /// <summary>
        /// Settings per caller-supplied key; FromXElement adds to it without clearing it, and
        /// ImportFromFileAsync creates entries on demand.
        /// </summary>
        private Dictionary<string, ImportSettings> defaultSettings;

        /// <summary>
        /// Names given to the field definitions built in ImportFromFileAsync; EnsureImportSettings
        /// matches field definitions against the same strings.
        /// </summary>
        const string Name = "Name";

        const string Easting = "Easting";

        const string Northing = "Northing";

        const string Latitude = "Latitude";

        const string Longitude = "Longitude";

        const string Elevation = "Elevation";

        const string Radius = "Radius";

        const string Depth = "Depth";

        const string Ignore = "Ignore";

        #endregion

        /// <summary>
        /// The dictionary must exist before LoadConfig runs, because FromXElement adds entries
        /// straight into it.
        /// </summary>
        public GeodeticFileParser()
        {
            this.defaultSettings = new Dictionary<string, ImportSettings>();
            LoadConfig();
        }

              /// <summary>
              /// Writes a comment node followed by a Config root built by ToXElement. Any exception
              /// is written to the trace and swallowed, so callers get no sign of failure.
              /// </summary>
              void SaveConfig(string filePath = null)
        {
            if (filePath == null)
                filePath = this.ConfigFilePath;

            try
            {
                XDocumentHelper.SaveDocumentIsolated(IsolatedStorageFile.GetMachineStoreForDomain(), filePath, new XComment("4D Nav Route Importer"), this.ToXElement("Config"));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to save route importer config file: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Asks the helper to load the root named Config, with FromXElement as the callback.
        /// Exceptions are traced and swallowed, and any entries already added stay in place.
        /// </summary>
        void LoadConfig(string filePath = null)
        {
            if (filePath == null)
                filePath = this.ConfigFilePath;

            try
            {
                XDocumentHelper.LoadDocumentIsolated(IsolatedStorageFile.GetMachineStoreForDomain(), filePath, "Config", this.FromXElement);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to load route importer config file: {0}", ex.Message));
            }
        }

        XElement ToXElement(XName name)
        {
            var rootElement = new XElement(name);
            // With no settings the root is written empty, without an ImportSettings child.
            if (this.defaultSettings.Any())
            {
                var importSettingsElement = new XElement("ImportSettings");
                rootElement.Add(importSettingsElement);

                foreach (var setting in this.defaultSettings)
                {
                    // An entry whose serialization throws is silently dropped, so one bad setting
                    // does not stop the rest from being written.
                    try
                    {
                        var element = setting.Value.ToXElement("ImportSetting");
                        element.Add(new XAttribute("Key", setting.Key));
                        importSettingsElement.Add(element);
                    }
                    catch
                    {
                    }

                }
            }

            return rootElement;
        }

        void FromXElement(XElement element)
        {
            // A null root leaves the dictionary unchanged.
            if (element == null)
                return;

            var importSettingsElement = element.Element("ImportSettings");
            if (importSettingsElement != null)
            {
                foreach (var settingChildElement in importSettingsElement.Elements("ImportSetting"))
                {
                    // Each entry is parsed on its own. If the constructor throws, or the Key
                    // attribute is missing (the cast gives null) or already present,
                    // Dictionary.Add throws and that entry is skipped, so the first occurrence of
                    // a duplicate key wins.
                    try
                    {
                        var setting = new ImportSettings(settingChildElement);
                        var key = (string)settingChildElement.Attribute("Key");
                        this.defaultSettings.Add(key, setting);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. A cancelled dialog, or one
        /// with no chosen file, leaves the settings untouched.
        /// </summary>
        public Task ImportFromFileAsync(string key, bool withRadius)
        {
            var dlg = new OpenFileDialog();
            dlg.Title = "Select Input Route File(s)";
            dlg.Multiselect = true;
            dlg.InitialDirectory = Config.SharedDataProjectFolder;
            // ShowDialog returns a nullable bool; GetValueOrDefault turns a null result into
            // false, the same as cancel.
            if (dlg.ShowDialog().GetValueOrDefault() && dlg.FileNames.Length > 0)
            {
                FieldDefinitionDataType[] types = null;
                // The two lists differ only by the Radius entry between Elevation and Depth: nine
                // field types with it, eight without, with Ignore (FieldType.None) last in both.
                if (withRadius)
                {
                    types = new[]
                    {
                        new FieldDefinitionDataType {FieldType = FieldType.String, Name = Name},
                        new FieldDefinitionDataType {FieldType = FieldType.Easting, Name = Easting},
                        new FieldDefinitionDataType {FieldType = FieldType.Northing, Name = Northing},
                        new FieldDefinitionDataType {FieldType = FieldType.Latitude, Name = Latitude},
                        new FieldDefinitionDataType {FieldType = FieldType.Longitude, Name = Longitude},
                        new FieldDefinitionDataType {FieldType = FieldType.Length, Name = Elevation},
                        new FieldDefinitionDataType {FieldType = FieldType.Length, Name = Radius},
                        new FieldDefinitionDataType {FieldType = FieldType.Depth, Name = Depth}
,
                        new FieldDefinitionDataType {FieldType = FieldType.None, Name = Ignore}                    };
                }
                else
                {
                    types = new[]
                    {
                        new FieldDefinitionDataType {FieldType = FieldType.String, Name = Name},
                        new FieldDefinitionDataType {FieldType = FieldType.Easting, Name = Easting},
                        new FieldDefinitionDataType {FieldType = FieldType.Northing, Name = Northing},
                        new FieldDefinitionDataType {FieldType = FieldType.Latitude, Name = Latitude},
                        new FieldDefinitionDataType {FieldType = FieldType.Longitude, Name = Longitude},
                        new FieldDefinitionDataType {FieldType = FieldType.Length, Name = Elevation},
                       new FieldDefinitionDataType {FieldType = FieldType.Depth, Name = Depth}
,
                        new FieldDefinitionDataType {FieldType = FieldType.None, Name = Ignore}                    };
                }

                ImportSettings importSettings = null;
                // A null key makes TryGetValue throw ArgumentNullException. When the key is known,
                // the existing settings object is reused and only its Types are replaced.
                if (!this.defaultSettings.TryGetValue(key, out importSettings))
                {
                    importSettings = new ImportSettings();
                    this.defaultSettings.Add(key, importSettings);
                }

                importSettings.Types = types;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Passes when at least one of Easting or Longitude and at least one of Northing or
        /// Latitude appear among the field definitions, and otherwise throws ArgumentException. For
        /// example, Easting with Northing passes, Latitude with Longitude passes, and Easting alone
        /// throws.
        /// </summary>
        private static void EnsureImportSettings(ImportSettings importSettings)
        {
            var hasEasting = importSettings.FieldDefinitions.Any(i => i.Name == Easting);
            var hasNorthing = importSettings.FieldDefinitions.Any(i => i.Name == Northing);
            var hasLat = importSettings.FieldDefinitions.Any(i => i.Name == Latitude);
            var hasLon = importSettings.FieldDefinitions.Any(i => i.Name == Longitude);

            if (!(hasEasting || hasLon) || !(hasNorthing || hasLat))
                throw new ArgumentException("Must specifiy at least a Easting and Northing or Latitude and Longitude");
        }
    }
}
