/*
 * Dialog screen in which the user picks a File Geodatabase folder and then one of its feature
 * classes, and which shows that class's row count, SRID, geometry type and a horizontal CRS.
 * SelectFile stores the chosen folder path and reloads FeatureClasses through FileGdbHelper.
 * Setting FeatureClass then asks FileGdbHelper about that class under the stored path and pushes
 * the answers into the read-only properties, so the path has to be set before a class is chosen.
 * Saving and reverting do nothing, because the screen holds only its current inputs.
 */
using Caliburn.Micro;
using Esri.FileGDB;
using ElleVo.Common.Commands;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Gis.Layers;
using ElleVo.Gis.LocalizedResources;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace ElleVo.Gis.FileGdb.ViewModels
{
    /// <summary>
    /// User input for adding new ESRI File Geodatabase layer
    /// </summary>
    class AddFileGdbViewModel : SaveableScreen
    {
        private string path;
        private string featureClass;
        private int rowCount;
        private int geometrySRID;
        private GeometryType geometryType;
        private IHorizontalCrs horizontalCrs;

        public AddFileGdbViewModel() : base(DialogButtons.OkCancel)
        {
            DisplayName = Strings.AddFileGdb;
            FeatureClasses = new BindableCollection<string>();
            // The CRS list is filled once here. The working CRS becomes the default, so
            // HorizontalCrs has a value before any feature class is chosen.
            AvailableHorizontalCrses = new BindableCollection<IHorizontalCrs>(Geodesy.Instance.AllAvailableHorizontalCrs);
            horizontalCrs = Geodesy.Instance.Working;
        }

        public string FileGdbPath
        {
            get => path;
            set
            {
                // The equality check avoids a change notification when the same path is assigned
                // again.
                if (path != value)
                {
                    path = value;
                    NotifyOfPropertyChange(() => FileGdbPath);
                }
            }
        }

        public BindableCollection<string> FeatureClasses { get; private set; }

        public string FeatureClass 
        {
            get => featureClass;
            set
            {
                if (featureClass != value )
                {
                    featureClass = value;
                    // Queries the database on each distinct selection using the stored path field,
                    // so the answers always refer to the folder held at that moment.
                    FeatureClassInfo fcInfo = GetFeatureClassInfo(path, featureClass);
                    RowCount = fcInfo.RowCount;
                    GeometrySRID = fcInfo.GeometrySRID;                    
                    // Picks the listed CRS whose CrsCode equals the SRID; when no entry matches,
                    // the CRS chosen before stays selected.
                    HorizontalCrs = AvailableHorizontalCrses.FirstOrDefault(i => i.CrsCode == GeometrySRID) ?? HorizontalCrs;
                    GeometryType = fcInfo.GeometryType;
                    // FeatureClass is announced only after the derived values are updated, so
                    // listeners never see the new class alongside the old details.
                    NotifyOfPropertyChange(() => FeatureClass);
                }
            }
        }

        public int RowCount
        {
            get => rowCount;
            // Private setter: row count, SRID and geometry type come only from the selected
            // feature class.
            private set
            {
                if (rowCount != value)
                {
                    rowCount = value;
                    NotifyOfPropertyChange(() => RowCount);
                }
            }
        }

        public int GeometrySRID
        {
            get => geometrySRID;
            private set
            {
                if (geometrySRID != value)
                {
                    geometrySRID = value;
                    NotifyOfPropertyChange(() => GeometrySRID);
                }
            }
        }

        public GeometryType GeometryType
        {
            get => geometryType;
            private set
            {
                if (geometryType != value)
                {
                    geometryType = value;
                    NotifyOfPropertyChange(() => GeometryType);
                }
            }
        }

        public IHorizontalCrs HorizontalCrs
        {
            get => horizontalCrs;
            set
            {
                if (horizontalCrs == value)
                    return;

                horizontalCrs = value;
                NotifyOfPropertyChange(() => HorizontalCrs);
            }
        }

        public ObservableCollection<IHorizontalCrs> AvailableHorizontalCrses { get; private set; }

        private RelayCommand selectFileCommand;
        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public ICommand SelectFileCommand => selectFileCommand ?? (selectFileCommand = new RelayCommand(param => SelectFile()));

        private void SelectFile()
        {
            // A folder picker is used because the geodatabase is chosen as a directory; FileName
            // then holds that folder's path.
            var tableSelectionDialog = new CommonOpenFileDialog
            {
                Title = "Select ESRI File Geodatabase",
                IsFolderPicker = true,
                AddToMostRecentlyUsedList = true,
                AllowNonFileSystemItems = false,
                EnsurePathExists = true,
                EnsureReadOnly = false,
                EnsureValidNames = true,
                Multiselect = false,
                ShowPlacesList = true
            };

            // Cancelling leaves the path and the class list as they were.
            if (tableSelectionDialog.ShowDialog() != CommonFileDialogResult.Ok)
                return;

            FileGdbPath = tableSelectionDialog.FileName;

            // Cleared first so that classes from a previously chosen folder do not remain.
            FeatureClasses.Clear();

            FildGdbInfo fileGdbInfo = GetFileDbGdbInfo(FileGdbPath);
            FeatureClasses.AddRange(fileGdbInfo.FeatureClasses);
        }

        private FildGdbInfo GetFileDbGdbInfo(string fileGdbPath)
        {
            // A new helper is created for each query, so no state is shared between calls.
            FileGdbHelper helper = new FileGdbHelper();
            return helper.GetFileGdbInfo(fileGdbPath);
        }

        private FeatureClassInfo GetFeatureClassInfo(string fileGdbPath, string table)
        {
            FileGdbHelper helper = new FileGdbHelper();
            return helper.GetFeatureClassInfo(fileGdbPath, table);
        }

        public override bool IsValid()
        {
            // Both a path and a feature class must be non-empty.
            return !string.IsNullOrEmpty(path) 
                && !string.IsNullOrEmpty(featureClass);
        }

        public override bool HasChanges()
        {
            // Any valid selection counts as a change, so changes are reported exactly when the
            // input is valid.
            return IsValid();
        }

        /// <summary>
        /// Nothing to commit: the chosen values stay available in this screen's properties.
        /// </summary>
        public override void SaveChanges()
        {
            
        }

        public override void RevertChanges()
        {
            
        }
    }
}
