/*
 * Imports a route from a file, showing a settings wizard the first time and reusing the chosen
 * settings and CRS after that. ImportFromFileAsync hands off to ImportCustomAsync. That method
 * takes the per-key ImportSettings from a dictionary loaded from isolated storage at construction,
 * sets its column types, and then either shows the wizard or, when preloaded settings are passed,
 * imports straight away. After a confirmed wizard, the settings are checked for coordinate
 * columns, the route is imported, and the settings for every key are written back to storage.
 * Callers pass the returned settings and CRS into the next call so that later files skip the
 * wizard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Routes.Importers.ViewModels;
using ElleVo.Framework;

namespace ElleVo.NavViewCore.Routes.Importers
{
    [Export(typeof (IRouteImporter))]
    public partial class RouteImporter : IRouteImporter
    {
        #region Constants

        /// <summary>
        /// These names are offered as column types, and EnsureImportSettings matches field
        /// definitions against them by name, so renaming one changes which columns count as
        /// coordinates.
        /// </summary>
        private const string Name = "Name";
        private const string Description = "Description";
        private const string Easting = "Easting";
        private const string Northing = "Northing";
        private const string Latitude = "Latitude";
        private const string Longitude = "Longitude";
        private const string Elevation = "Elevation";
        private const string Radius = "Radius";
        private const string Depth = "Depth";
        private const string ScaledStation = "Scaled Station";
        private const string Ignore = "Ignore";

        #endregion

        #region Default Settings

        /// <summary>
        /// Settings kept per caller key. LoadConfig fills it, ImportCustomAsync adds to it, and
        /// SaveConfig writes all of it out.
        /// </summary>
        private Dictionary<string, ImportSettings> defaultSettings;
        private string ConfigFilePath = "RouteImporter.xml";

        /// <summary>
        /// The dictionary must exist before LoadConfig runs, because FromXElement adds to it.
        /// </summary>
        public RouteImporter()
        {
            defaultSettings = new Dictionary<string, ImportSettings>();
            LoadConfig();
        }

        /// <summary>
        /// Writes to the machine-wide isolated store for the domain. Failures are only traced, so
        /// callers never learn that a save did not happen.
        /// </summary>
        private void SaveConfig(string filePath = null)
        {
            if (filePath is null) filePath = ConfigFilePath;

            try
            {
                XDocumentHelper.SaveDocumentIsolated(System.IO.IsolatedStorage.IsolatedStorageFile.GetMachineStoreForDomain(), filePath, new XComment("Nordwell Route Importer"), ToXElement("Config"));
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"Failed to save route importer config file: {e.Message}");
            }
        }

        /// <summary>
        /// Reads the same isolated file and passes its Config element to FromXElement. Any
        /// exception is only traced, so the constructor never fails on a bad or missing config.
        /// </summary>
        private void LoadConfig(string filePath = null)
        {
            if (filePath is null) filePath = ConfigFilePath;
            try
            {
                XDocumentHelper.LoadDocumentIsolated(System.IO.IsolatedStorage.IsolatedStorageFile.GetMachineStoreForDomain(), filePath, "Config", FromXElement);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"Failed to load route importer config file: {e.Message}");
            }
        }

        private XElement ToXElement(XName name)
        {
            var element = new XElement(name);

            // With no settings stored, the root has no ImportSettings child, which FromXElement
            // reads back as nothing to load.
            if (defaultSettings.Any())
            {
                var settingsElement = new XElement("ImportSettings");
                element.Add(settingsElement);

                foreach (var kvp in defaultSettings)
                {
                    // Each entry carries its dictionary key as a Key attribute. An entry that
                    // fails to serialise is dropped alone, and the rest are still written.
                    try
                    {
                        var se = kvp.Value.ToXElement("ImportSetting");
                        se.Add(new XAttribute("Key", kvp.Key));
                        settingsElement.Add(se);
                    }
                    catch { /* well, shouldn't happen, but, nothing much to do other than don't add this item... */ }
                }
            }

            return element;
        }

        private void FromXElement(XElement element)
        {
            if (element is null) return;

            var importSettings = element.Element("ImportSettings");
            if (importSettings != null)
            {
                foreach (var settingElement in importSettings.Elements("ImportSetting"))
                {
                    // A missing Key gives a null key and a repeated Key gives a duplicate, and
                    // Dictionary.Add throws in both cases, so that entry is skipped. Among
                    // duplicates, the first one read wins.
                    try
                    {
                        ImportSettings importSetting = new ImportSettings(settingElement);
                        var key = (string)settingElement.Attribute("Key");
                        defaultSettings.Add(key, importSetting);
                    }
                    catch { /* skip this import setting */ }
                }
            }

        }
        #endregion

        /// <summary>
        /// Public entry point. It only awaits the custom import.
        /// </summary>
        public async Task<(IEnumerable<Route>, ImportSettings, IHorizontalCrs)> ImportFromFileAsync(string fileName, string key, bool withRadius, ImportSettings preloadedSettings, IHorizontalCrs selectedCrs)
        {
            return await ImportCustomAsync(fileName, key, withRadius, preloadedSettings, selectedCrs);
        }

        private async Task<(IEnumerable<Route>, ImportSettings, IHorizontalCrs)> ImportCustomAsync(string fileName, string key, bool withRadius, ImportSettings preloadedSettings, IHorizontalCrs selectedCrs)
        {
            List<Route> routes = new List<Route>();
            // Set default types
            FieldDefinitionDataType[] types = null;
            // Both tables hold ten types. With a radius, the eighth slot is Radius and the ninth
            // is Depth. Without one, Depth is eighth and the ninth is named Scaled Station but
            // keeps the Radius field type.
            if (withRadius)
            {
                types = new FieldDefinitionDataType[10]{
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Text, Name = Name},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.LongText, Name = Description},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.EastingM, Name = Easting},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.NorthingM, Name = Northing},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Latitude, Name = Latitude},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Longitude, Name = Longitude},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Elevation, Name = Elevation},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Radius, Name = Radius},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.LengthM, Name = Depth},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Ignore, Name = Ignore},
                                        };
            }
            else
            {
                types = new FieldDefinitionDataType[10]{
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Text, Name = Name},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.LongText, Name = Description},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.EastingM, Name = Easting},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.NorthingM, Name = Northing},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Latitude, Name = Latitude},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Longitude, Name = Longitude},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Elevation, Name = Elevation},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.LengthM, Name = Depth},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Radius, Name = ScaledStation},
                                        new  FieldDefinitionDataType(){FieldType = FieldType.Ignore, Name = Ignore}
                                        };
            }

            // load default settings for the key, or create and use types
            ImportSettings importSettings = null;
            // A new key's settings go into the dictionary at once, so a later SaveConfig writes
            // them even if this wizard is cancelled.
            if (!this.defaultSettings.TryGetValue(key, out importSettings))
            {
                importSettings = new ImportSettings();
                this.defaultSettings.Add(key, importSettings);
            }

            // Types are set on the stored entry on every call. When preloaded settings are given,
            // they replace that entry for this import and keep whatever Types they already had.
            importSettings.Types = types;
            if (preloadedSettings != null)
            {
                importSettings = preloadedSettings;
            }

            try
            {
                // The wizard opens only when no preloaded settings are passed. Otherwise the
                // import runs silently with the CRS the caller passed.
                if (preloadedSettings is null)
                {
                    WizardWindow wizard = IoC.Get<WizardWindow>();
                    // Run Import Settings VM
                    wizard.DisplayName = "Import Route Data";
                    var importFileSettingsVM = new ImportFromFileViewModel(importSettings, false, false);

                    wizard.AddPages(importFileSettingsVM);
                    // ShowDialog returns a nullable bool, so cancel or close (false or null) skips
                    // both the import and the save, and the returned settings stay null.
                    if (IoC.Get<IWindowManager>().ShowDialog(wizard, null,
                        new Dictionary<string, object>()
                        {
                                { "ShowInTaskbar", false },
                                { "ResizeMode", System.Windows.ResizeMode.CanResize },
                                { "SizeToContent", System.Windows.SizeToContent.WidthAndHeight }
                        }) == true)
                    {
                        // Pages are saved before validation so the check sees the user's column
                        // choices. A failed check throws to the outer catch, which skips
                        // SaveConfig and leaves the returned settings null.
                        foreach (var page in wizard.Pages)
                        {
                            page.Save();
                        }

                        // Validate settings = throws exception if fields not matched
                        EnsureImportSettings(importSettings);

                        // try import route
                        try
                        {
                            // An import failure is shown but not rethrown, so the settings are
                            // still saved and returned, and the next call reuses them without the
                            // wizard.
                            routes.Add(await ImportRoute(importSettings, fileName, importFileSettingsVM.HorizontalCrs));
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Trace.WriteLine(e.Message);
                            MessageBox.Show(e.Message);
                        }

                        // Writes the settings of every key, not just this one.
                        SaveConfig();
                        preloadedSettings = importSettings;
                        // return the selected CRS so it can be used by the next Route import....
                        selectedCrs = importFileSettingsVM.HorizontalCrs;
                    }
                }
                else
                {
                    // try import route
                    try
                    {
                        // The caller's selectedCrs is used as it is. A failure is shown and leaves
                        // routes empty.
                        routes.Add(await ImportRoute(importSettings, fileName, selectedCrs));
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine(e.Message);
                        MessageBox.Show(e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                // wizards should not fail
                MessageBox.Show(e.Message);
                System.Diagnostics.Trace.WriteLine($"{e.Source} {e.Message}");
            }

            // Routes holds at most one entry. The returned settings are null whenever the wizard
            // was cancelled or its step threw.
            return (routes, preloadedSettings, selectedCrs);
        }

        /// <summary>
        /// Checks each axis by field name: the first clause needs Easting or Longitude, the second
        /// needs Northing or Latitude. Easting with Latitude passes, because each of them clears
        /// one clause. Easting alone fails, because neither Northing nor Latitude is present.
        /// </summary>
        private static void EnsureImportSettings(ImportSettings importSettings)
        {
            // Set up field names from columns
            bool hasEasting = importSettings.FieldDefinitions.Any(i => i.Name == Easting);
            bool hasNorthing = importSettings.FieldDefinitions.Any(i => i.Name == Northing);
            bool hasLatitude = importSettings.FieldDefinitions.Any(i => i.Name == Latitude);
            bool hasLongitude = importSettings.FieldDefinitions.Any(i => i.Name == Longitude);

            if ((!hasEasting && !hasLongitude) || (!hasNorthing && !hasLatitude))
            {
                throw new ArgumentException("Must specifiy at least a Easting and Northing or Latitude and Longitude");
            }
        }
    }
}
