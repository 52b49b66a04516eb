/*
 * Imports the points of a 3D line from one or more text files chosen by the user. Import settings
 * are kept per caller key and persisted as XML in machine-level isolated storage. The constructor
 * loads these settings. ImportFromFileAsync runs a file dialog and then a wizard that edits the
 * settings for the given key. It checks that the chosen columns give a horizontal and a vertical
 * position and finds the index of each column. It then turns every parsed row into a
 * working-projection Point3D through Line3DPointBuilder. The settings are saved back only after a
 * run that finishes without an exception. Rows that fail to convert, or that give invalid
 * components, are left out of the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Line3DConnection.ViewModels;
using Caliburn.Micro;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using Microsoft.Win32;

namespace ElleVo.Line3DConnection
{
    [Export(typeof(ILine3DImporter))]
    public class Line3DImporter : ILine3DImporter
    {
        /// <summary>
        /// A relative name inside the isolated store, not a path on disk.
        /// </summary>
        private readonly string ConfigFilePath = "3DLineImporter.xml";

        /// <summary>
        /// Column names shared by the wizard's field types, the index lookup and
        /// EnsureImportSettings. A column is matched by this exact text.
        /// </summary>
        private const string Name = "Name";
        private const string Easting = "Easting";
        private const string Northing = "Northing";
        private const string Latitude = "Latitude";
        private const string Longitude = "Longitude";
        private const string Elevation = "Elevation";
        private const string Depth = "Depth";
        private const string Ignore = "Ignore";

        /// <summary>
        /// Maps a caller-supplied key to its import settings. It is filled from the config file at
        /// construction and grows when a new key is imported.
        /// </summary>
        private  Dictionary<string, Line3DImportSettings> defaultSettings;

        public Line3DImporter()
        {
            defaultSettings = new Dictionary<string, Line3DImportSettings>();

            this.LoadConfig();
        }

        /// <summary>
        /// Failures are only traced, so a settings file that cannot be written never interrupts an
        /// import.
        /// </summary>
        private void SaveConfig(string filePath = null)
        {
            if (filePath == null)
            {
                filePath = ConfigFilePath;
            }

            try
            {
                IsolatedStorageFile configStore = IsolatedStorageFile.GetMachineStoreForDomain();
                XDocumentHelper.SaveDocumentIsolated(configStore, filePath, new XComment("Nexora Line3D Importer"), this.ToXElement("Config"));
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"Failed to save 3D line importer config file: {e.Message}");
            }
        }

        /// <summary>
        /// A missing or unreadable file is traced and leaves the dictionary as it was, usually
        /// empty.
        /// </summary>
        private void LoadConfig(string filePath = null)
        {
            if (filePath == null)
            {
                filePath = ConfigFilePath;
            }

            try
            {
                IsolatedStorageFile configStore = IsolatedStorageFile.GetMachineStoreForDomain();
                XDocumentHelper.LoadDocumentIsolated(configStore, filePath, "Config", this.FromXElement);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"Failed to load 3D line importer config file: {e.Message}");
            }
        }

        private XElement ToXElement(XName name)
        {
            var element = new XElement(name);

            // With no settings, the root element is written empty, without an ImportSettings
            // child.
            if (defaultSettings.Any())
            {
                var importSettingsElement = new XElement("ImportSettings");
                element.Add(importSettingsElement);

                foreach (var kvp in this.defaultSettings)
                {
                    // A setting that fails to serialize is skipped silently, and the others are
                    // still written.
                    try
                    {
                        var importSetting = kvp.Value.ToXElement("ImportSetting");
                        importSetting.Add(new XAttribute("Key", kvp.Key));

                        importSettingsElement.Add(importSetting);
                    }
                    catch
                    {

                    }
                }
            }

            return element;
        }

        private void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            var importSettingsElement = element.Element("ImportSettings");

            if (importSettingsElement != null)
            {
                foreach (var importSettingElement in importSettingsElement.Elements("ImportSetting"))
                {
                    try
                    {
                        // A setting that fails to load is skipped. A duplicate key or a missing
                        // Key attribute makes Dictionary.Add throw, which is caught. For a
                        // duplicate key, the first entry read is kept.
                        var importSetting = new Line3DImportSettings(importSettingElement);
                        var key= (string)importSettingElement.Attribute("Key");
                        defaultSettings.Add(key, importSetting);
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the dialog or wizard is cancelled or an error occurs.
        /// Otherwise it returns the points of all selected files, concatenated in the order of the
        /// file names.
        /// </summary>
        public async Task<IEnumerable<Point3D>> ImportFromFileAsync(string key)
        {
            var points = new List<Point3D>();

            var dialog = new OpenFileDialog();

            dialog.Title = "Select Input 3D Line File(s)";
            dialog.Multiselect = true;
            dialog.InitialDirectory = Config.SharedDataProjectFolder;

            if (!(dialog.ShowDialog() ?? false) || dialog.FileNames.Length == 0)
            {
                return points;
            }

            // These are the column types offered in the wizard. "Ignore" maps to FieldType.None
            // and matches no case in the index lookup below.
            var types = new []
            {
                new FieldDefinitionDataType { FieldType = FieldType.Easting, Name = Easting},
                new FieldDefinitionDataType { FieldType = FieldType.Northing, Name = Northing},
                new FieldDefinitionDataType { FieldType = FieldType.Latitude, Name = Latitude},
                new FieldDefinitionDataType { FieldType = FieldType.Longitude, Name = Longitude},
                new FieldDefinitionDataType { FieldType = FieldType.Elevation, Name = Elevation},
                new FieldDefinitionDataType { FieldType = FieldType.Depth, Name = Depth},
                new FieldDefinitionDataType { FieldType = FieldType.None, Name = Ignore},
            };

            Line3DImportSettings cleanDefaultSettings = null;
            // A new key gets fresh settings that are stored right away, so they are persisted on
            // the next successful save.
            if (!defaultSettings.TryGetValue(key, out cleanDefaultSettings))
            {
                cleanDefaultSettings = new Line3DImportSettings();
                defaultSettings.Add(key, cleanDefaultSettings);
            }

            // The offered types are reassigned on every call, replacing any types loaded from the
            // config file.
            cleanDefaultSettings.Types = types;

            try
            {
                var wizardWindow = IoC.Get<WizardWindow>();
                wizardWindow.DisplayName = "Import 3D Line Data";
                var viewModel = new ImportFromFileViewModel(cleanDefaultSettings);
                wizardWindow.AddPages(viewModel);

                var result = IoC.Get<IWindowManager>().ShowDialog(wizardWindow, null, new Dictionary<string, object>{
                    { "ShowInTaskbar", false },
                    { "ResizeMode", ResizeMode.CanResize },
                    { "SizeToContent", SizeToContent.WidthAndHeight },
                });

                if (!(result ?? false))
                {
                    return points;
                }

                // Each wizard page writes the user's choices into the shared settings object
                // before they are checked and used.
                foreach (var page in wizardWindow.Pages)
                {
                    page.Save();
                }

                // Throws if the columns do not meet the requirement. The outer catch reports this
                // in a message box and returns the empty list.
                EnsureImportSettings(cleanDefaultSettings);

                // Each index stays -1 when its column is absent. If two columns have the same
                // name, the later one wins.
                int latitudeIndex = -1, longitudeIndex = -1, eastingIndex = -1, northingIndex = -1, depthIndex = -1, elevationIndex = -1;

                for (int i = 0; i < cleanDefaultSettings.FieldDefinitions.Count; i++)
                {
                    switch (cleanDefaultSettings.FieldDefinitions[i].Name)
                    {
                        case Latitude: latitudeIndex = i; break;
                        case Longitude: longitudeIndex = i; break;
                        case Easting: eastingIndex = i; break;
                        case Northing: northingIndex = i; break;
                        case Depth: depthIndex = i; break;
                        case Elevation: elevationIndex = i; break;
                    }
                }

                foreach (var fileName in dialog.FileNames)
                {
                // Each file is parsed with the same settings and column indices.
                var records = await ImportHelpers.Import(fileName, cleanDefaultSettings);

                var failed = 0;
                foreach (var row in records)
                {
                    try
                    {
                        // Any exception from a row, such as a CRS of the wrong kind or a bad value
                        // cast, is counted in failed and skips only that row.
                        var point3D = Line3DPointBuilder.Create(row, latitudeIndex, longitudeIndex, eastingIndex, northingIndex, depthIndex, elevationIndex, cleanDefaultSettings.HorizontalCrs);

                        // A row with any invalid component is dropped without being counted as
                        // failed.
                        if (point3D.X.IsValid() && point3D.Y.IsValid() && point3D.Z.IsValid())
                        {
                            // In local mode X, Y and Z are offsets from a reference position and
                            // elevation, applied with the reference rotation. The result is
                            // projected to the working grid and checked again before it is kept.
                            if (cleanDefaultSettings.IsLocal)
                            {
                                var localReferenceGeo = new Geographic3D(cleanDefaultSettings.ReferenceGeo2D, cleanDefaultSettings.ReferenceElevation)
                                    .TranslateToOffsetPosition(Length.FromProjected2D(point3D.X), Length.FromProjected2D(point3D.Y), Length.FromElevation(point3D.Z), Angle.Empty, Angle.Empty, cleanDefaultSettings.ReferenceRotation);

                                var localIntroGeo = Geodesy.Instance.Working.GeoToGrid(localReferenceGeo);

                                var localReferencePoint = new Point3D(localIntroGeo.Easting.Projected2DValue, localIntroGeo.Northing.Projected2DValue, localReferenceGeo.Elevation.ToElevation().Value);

                                if (localReferencePoint.X.IsValid() && localReferencePoint.Y.IsValid() && localReferencePoint.Z.IsValid())
                                {
                                    points.Add(localReferencePoint);
                                }
                            }
                            else
                            {
                                points.Add(point3D);
                            }
                        }
                    }
                    catch
                    {
                        failed++;
                    }
                }
                }

                // Reached only if no exception escaped, so settings changed in a failed run are
                // not written to the file.
                this.SaveConfig();
            }
            catch (Exception ex)
            {
                // Points already gathered from earlier rows or files are still returned after the
                // error is shown.
                ElleVo.Framework.MessageBox.Show(ex.Message);
                System.Diagnostics.Trace.WriteLine(ex.Source + " " + ex.Message);
            }

            return points;
        }

        /// <summary>
        /// Throws when there is neither Easting nor Latitude, neither Northing nor Longitude, or
        /// neither Elevation nor Depth. For example, Easting, Northing and Depth pass, while
        /// Latitude and Longitude alone fail for lack of a vertical column.
        /// </summary>
        private static void EnsureImportSettings(ImportSettings importSettings)
        {
            var easting = importSettings.FieldDefinitions.Any(i => i.Name == Easting);
            var northing = importSettings.FieldDefinitions.Any(i => i.Name == Northing);
            var latitude = importSettings.FieldDefinitions.Any(i => i.Name == Latitude);
            var longitude = importSettings.FieldDefinitions.Any(i => i.Name == Longitude);
            var elevation = importSettings.FieldDefinitions.Any(i => i.Name == Elevation);
            var depth = importSettings.FieldDefinitions.Any(i => i.Name == Depth);

            if (!easting && !latitude || (!northing && !longitude || !elevation && !depth))
            {
                throw new ArgumentException($"Must specifiy a Easting and Northing or Latitude and Longitude and Elevation or Depth");
            }
        }
    }

    /// <summary>
    /// Point3D is a struct, so each With step changes a copy and returns it, and Create reassigns
    /// value after every step.
    /// </summary>
    internal static class Line3DPointBuilder
    {
        public static Point3D Create(IList<FieldDefinition> fields, int latitudeIndex, int longitudeIndex, int eastingIndex, int northingIndex, int depthIndex, int elevationIndex, IHorizontalCrs inputCrs)
        {
            Point3D value;

            value = new Point3D();
            // Geographic columns take priority: when both Latitude and Longitude are present, any
            // Easting and Northing columns are ignored.
            if (latitudeIndex >= 0 && longitudeIndex >= 0)
            {
                value = WithGeographic2D(value, fields[latitudeIndex], fields[longitudeIndex], inputCrs as IGeographic2DCrs);
            }
            else
            {
                value = WithProjected2D(value, fields[eastingIndex], fields[northingIndex], inputCrs as IProjectedCrs);
            }

            // Depth takes priority over Elevation when both are present. With neither, Z stays at
            // 0 from the default Point3D.
            if (depthIndex >= 0)
            {
                value = WithDepth(value, fields[depthIndex]);

            }
            else if (elevationIndex >= 0)
            {
                value = WithElevation(value, fields[elevationIndex]);
            }

            return value;
        }

        private static Point3D WithGeographic2D(Point3D point3D, FieldDefinition latitudeField, FieldDefinition longitudeField, IGeographic2DCrs inputCrs)
        {
            // The input CRS must be geographic on this path. A projected CRS fails every row here.
            if (inputCrs == null) { throw new ArgumentException("Requries Geographic 2D CRS"); }

            var geographic2D = new Geographic2D((Latitude)latitudeField.Value, (Longitude)longitudeField.Value);
            // The position is converted to the working CRS and then projected, so X and Y are
            // working easting and northing.
            var projected2D = inputCrs.ToWorking(geographic2D).ToProjected2D();

            point3D.X = projected2D.Easting.Projected2DValue;
            point3D.Y = projected2D.Northing.Projected2DValue;

            return point3D;
        }

        private static Point3D WithProjected2D(Point3D point3D, FieldDefinition eastingField, FieldDefinition northingField, IProjectedCrs inputCrs)
        {
            if (inputCrs == null) { throw new ArgumentException("Requries Projected 2D CRS"); }

            var projected2D = new Projected2D((Length)eastingField.Value, (Length)northingField.Value);
            // The input grid position is converted to geographic in its own CRS, then to the
            // working CRS and its projection. The output is in the working projection even when
            // the file uses another grid.
            var geographic2D = inputCrs.GridToGeo(projected2D);
            projected2D = inputCrs.ToWorking(geographic2D).ToProjected2D();

            point3D.X = projected2D.Easting.Projected2DValue;
            point3D.Y = projected2D.Northing.Projected2DValue;
            
            return point3D;
        }

        private static Point3D WithElevation(Point3D point3D, FieldDefinition elevationField)
        {
            Length length = (Length)elevationField.Value;

            // Z holds the length after ToDisplayElevation, not the raw value from the file.
            length = length.ToDisplayElevation();

            point3D.Z = length.Value;
            return point3D;
        }

        private static Point3D WithDepth(Point3D point3D, FieldDefinition depthField)
        {
            Length length = (Length)depthField.Value;

            // The depth goes through Inverse and then through the same display-elevation step as
            // WithElevation.
            length = length.Inverse();
            length = length.ToDisplayElevation();

            point3D.Z = length.Value;
            return point3D;
        }
    }
}
