/*
 * Keeps process-wide project settings in static state: the station, project and application names,
 * an active flag, and a tree of folder paths. SetRootProjectFolder must run before any local path
 * is read. It derives the station's local folder and its Config, Data, State and Working
 * subfolders, and creates those folders on disk. A shared-folder property returns the path set by
 * SetDefaultSharedProjectFolders. If it is read while its stored value fails IsValidFolderName, it
 * instead caches a default beneath the local folder, or beneath the root folder for sync. Two
 * static events let components ask for a station change and learn that settings changed, and a
 * small helper calls Remove on IGuardRemoval objects.
 */
using System;
using System.Diagnostics;
using System.IO;
using ElleVo.Common.Events;

namespace ElleVo.Common
{
    public static class RemoveExtensions
    {
        /// <summary>
        /// Calls Remove only when the object implements IGuardRemoval; null or any other type is
        /// ignored without error.
        /// </summary>
        public static void TryRemove(object potentialRemovable)
        {
            var removable = potentialRemovable as IGuardRemoval;
            removable?.Remove();
        }
    }

    public static partial class Config
    {
        #region Constants

        public const string Local = "Local";
        public const string ConfigFolder = "Config";
        public const string DataFolder = "Data";
        public const string StateFolder = "State";
        public const string WorkingFolder = "Working";
        public const string SharedProjectFolder = "Shared";
        /// <summary>
        /// Segments are joined with a literal backslash, so these relative paths use Windows
        /// separators; for example, this one is "Shared\Working".
        /// </summary>
        public const string SharedWorkingProjectFolder = SharedProjectFolder + "\\" + WorkingFolder;
        public const string Shared3DLinesProjectFolder = SharedProjectFolder + "\\3D Lines";
        public const string DefaultSharedDataProjectFolder = SharedProjectFolder + "\\" + DataFolder;
        public const string DefaultSyncFolder = SharedProjectFolder + "\\" + "SyncFolder";
        public const string DefaultSharedVisualsProjectFolder = SharedProjectFolder + "\\Visuals";
        /// <summary>
        /// Nested defaults build on each other: this one is "Shared\Visuals\2D Background", and the
        /// outlines one is "Shared\Visuals\Objects\2D Outlines".
        /// </summary>
        public const string DefaultSharedVisuals2DBackgroundProjectFolder = DefaultSharedVisualsProjectFolder + "\\2D Background";
        public const string DefaultSharedVisuals3DSeafloorProjectFolder = DefaultSharedVisualsProjectFolder + "\\3D Seafloor";
        public const string DefaultSharedVisualsObjectsProjectFolder = DefaultSharedVisualsProjectFolder + "\\Objects";
        public const string DefaultSharedVisualsObjects2DOutlinesProjectFolder = DefaultSharedVisualsObjectsProjectFolder + "\\2D Outlines";
        public const string DefaultSharedVisualsObjects3DModelsProjectFolder = DefaultSharedVisualsObjectsProjectFolder + "\\3D Models";
        public const string DefaultSharedVisualsGisProjectFolder = DefaultSharedVisualsProjectFolder + "\\GIS";
        #endregion

        #region Private Attributes

        /// <summary>
        /// Change only through their setter methods and stay null until set.
        /// </summary>
        private static string stationName;
        private static string projectName;
        private static string applicationName;
        
        /// <summary>
        /// Filled together by SetLocalProjectFolder; all are null until SetRootProjectFolder has
        /// run.
        /// </summary>
        private static string rootProjectFolder;
        private static string localProjectFolder;
        private static string localConfigProjectFolder;
        private static string localConfigWorkspacesProjectFolder;
        private static string localDataProjectFolder;
        private static string localStateProjectFolder;
        private static string localWorkingProjectFolder;
        
        /// <summary>
        /// Backing fields for the shared-folder properties; each is null until assigned, and its
        /// getter fills it with a default while it is still invalid.
        /// </summary>
        private static string sharedDataProjectFolder;
        private static string sharedSyncFolder;
        private static string sharedVisualsProjectFolder;
        private static string sharedVisuals2DBackgroundProjectFolder;
        private static string sharedVisuals3DSeafloorProjectFolder;
        private static string sharedVisualsObjectsProjectFolder;
        private static string sharedVisualsObjects2DOutlinesProjectFolder;
        private static string sharedVisualsObjects3DModelsProjectFolder;
        private static string sharedVisualsGISProjectFolder;
        #endregion

        #region Constructor

        /// <summary>
        /// IsActive starts true before any caller can read it.
        /// </summary>
        static Config()
        {
            IsActive = true;
        }

        #endregion

        #region Public Properties

        public static string StationName => stationName;

        public static string ProjectName => projectName;

        public static string ApplicationName => applicationName;

        /// <summary>
        /// Not read or written by anything else in this class; callers set it directly.
        /// </summary>
        public static bool IsRemoteMonitor { get; set; }

        public static string RootProjectFolder => rootProjectFolder;

        public static string LocalProjectFolder => localProjectFolder;

        public static string LocalConfigProjectFolder => localConfigProjectFolder;

        public static string LocalConfigWorkspacesProjectFolder => localConfigWorkspacesProjectFolder;

        public static string LocalDataProjectFolder => localDataProjectFolder;

        public static string LocalStateProjectFolder => localStateProjectFolder;

        public static string LocalWorkingProjectFolder => localWorkingProjectFolder;

        /// <summary>
        /// Lazy default: after SetRootProjectFolder(@"D:\Proj", "St1") with no other assignment,
        /// the first read caches D:\Proj\Local\St1\Shared\Data. Reading before the local folder is
        /// set passes null to Path.Combine, which throws ArgumentNullException.
        /// </summary>
        public static string SharedDataProjectFolder
        {
            get
            {
                if (!IsValidFolderName(sharedDataProjectFolder))
                {
                    sharedDataProjectFolder = Path.Combine(LocalProjectFolder, DefaultSharedDataProjectFolder);
                }

                return sharedDataProjectFolder;
            }
            // A value equal to the current one, or one that fails IsValidFolderName, is silently
            // ignored and the previous path is kept; every shared-folder setter below follows the
            // same rule.
            private set
            {
                if (value != sharedDataProjectFolder && IsValidFolderName(value))
                {
                    sharedDataProjectFolder = value;
                }
            }
        }

        public static string SharedSyncFolder
        {
            get
            {
                if (!IsValidFolderName(sharedSyncFolder))
                {
                    // Unlike the other shared folders, the sync default is placed under
                    // RootProjectFolder rather than the station's local folder, for example
                    // D:\Proj\Shared\SyncFolder.
                    sharedSyncFolder = Path.Combine(RootProjectFolder, DefaultSyncFolder);
                }

                return sharedSyncFolder;
            }
            private set
            {
                if (value != sharedSyncFolder && IsValidFolderName(value))
                {
                    sharedSyncFolder = value;
                }
            }
        }

         public static string SharedVisualsProjectFolder
        {
            get
            {
                if (!IsValidFolderName(sharedVisualsProjectFolder))
                {
                    sharedVisualsProjectFolder = Path.Combine(LocalProjectFolder, DefaultSharedVisualsProjectFolder);
                }

                return sharedVisualsProjectFolder;
            }
            private set
            {
                if (value != sharedVisualsProjectFolder && IsValidFolderName(value))
                {
                    sharedVisualsProjectFolder = value;
                }
            }
        }

        public static string SharedVisuals2DBackgroundProjectFolder
        {
            get
            {
                if (!IsValidFolderName(sharedVisuals2DBackgroundProjectFolder))
                {
                    sharedVisuals2DBackgroundProjectFolder = Path.Combine(LocalProjectFolder, DefaultSharedVisuals2DBackgroundProjectFolder);
                }

                return sharedVisuals2DBackgroundProjectFolder;
            }
            private set
            {
                if (value != sharedVisuals2DBackgroundProjectFolder && IsValidFolderName(value))
                {
                    sharedVisuals2DBackgroundProjectFolder = value;
                }
            }
        }

        public static string SharedVisualsGISProjectFolder
        {
            get
            {
                if (!IsValidFolderName(sharedVisualsGISProjectFolder))
                {
                    sharedVisualsGISProjectFolder = Path.Combine(LocalProjectFolder, DefaultSharedVisualsGisProjectFolder);
                }

                return sharedVisualsGISProjectFolder;
            }
            // This is the only public setter among the shared folders, so outside code can
            // redirect the GIS folder; it still ignores invalid or unchanged values.
            set
            {
                if (value != sharedVisualsGISProjectFolder && IsValidFolderName(value))
                {
                    sharedVisualsGISProjectFolder = value;
                }
            }
        }
        public static string SharedVisuals3DSeafloorProjectFolder
        {
            get
            {
                if (!IsValidFolderName(sharedVisuals3DSeafloorProjectFolder))
                {
                    sharedVisuals3DSeafloorProjectFolder = Path.Combine(LocalProjectFolder, DefaultSharedVisuals3DSeafloorProjectFolder);
                }

                return sharedVisuals3DSeafloorProjectFolder;
            }
            private set
            {
                if (value != sharedVisuals3DSeafloorProjectFolder && IsValidFolderName(value))
                {
                    sharedVisuals3DSeafloorProjectFolder = value;
                }
            }
        }

        public static string SharedVisualsObjectsProjectFolder
        {
            get
            {
                if (!IsValidFolderName(sharedVisualsObjectsProjectFolder))
                {
                    sharedVisualsObjectsProjectFolder = Path.Combine(LocalProjectFolder, DefaultSharedVisualsObjectsProjectFolder);
                }

                return sharedVisualsObjectsProjectFolder;
            }
            private set
            {
                if (value != sharedVisualsObjectsProjectFolder && IsValidFolderName(value))
                {
                    sharedVisualsObjectsProjectFolder = value;
                }
            }
        }

        public static string SharedVisualsObjects2DOutlinesProjectFolder
        {
            get
            {
                if (!IsValidFolderName(sharedVisualsObjects2DOutlinesProjectFolder))
                {
                    sharedVisualsObjects2DOutlinesProjectFolder = Path.Combine(LocalProjectFolder, DefaultSharedVisualsObjects2DOutlinesProjectFolder);
                }

                return sharedVisualsObjects2DOutlinesProjectFolder;
            }
            private set
            {
                if (value != sharedVisualsObjects2DOutlinesProjectFolder && IsValidFolderName(value))
                {
                    sharedVisualsObjects2DOutlinesProjectFolder = value;
                }
            }
        }

        public static string SharedVisualsObjects3DModelsProjectFolder
        {
            get
            {
                if (!IsValidFolderName(sharedVisualsObjects3DModelsProjectFolder))
                {
                    sharedVisualsObjects3DModelsProjectFolder = Path.Combine(LocalProjectFolder, DefaultSharedVisualsObjects3DModelsProjectFolder);
                }

                return sharedVisualsObjects3DModelsProjectFolder;
            }
            private set
            {
                if (value != sharedVisualsObjects3DModelsProjectFolder && IsValidFolderName(value))
                {
                    sharedVisualsObjects3DModelsProjectFolder = value;
                }
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Toggled by both SetIsActive overloads; only the overload taking a sender raises
        /// SettingsUpdated.
        /// </summary>
        public static bool IsActive { get; private set; }

        /// <summary>
        /// Changes the flag without raising SettingsUpdated, so listeners are not told.
        /// </summary>
        public static void SetIsActive(bool state)
        {
            if (IsActive != state)
            {
                IsActive = state;
            }
        }

        /// <summary>
        /// The event fires only on a real change; passing the current value again does nothing.
        /// </summary>
        public static void SetIsActive(object sender, bool state)
        {
            if (IsActive != state)
            {
                IsActive = state;
                NotifySettingsUpdated(sender);
            }
        }

        public static void SetProjectName(string value)
        {
            projectName = value;
        }

        public static void SetStationName(string value)
        {
            stationName = value;
        }

        /// <summary>
        /// The stationName parameter supplies the station segment of the local path; it does not
        /// change the StationName property.
        /// </summary>
        public static void SetRootProjectFolder(string folder, string stationName)
        {
            rootProjectFolder = folder;
            // For example, folder D:\Proj with station St1 gives a local folder of
            // D:\Proj\Local\St1, whose subfolders are then derived and created.
            SetLocalProjectFolder(Path.Combine(folder, Local, stationName));
        }

        public static void SetApplicationName(string input)
        {
            applicationName = input;
        }

        /// <summary>
        /// Recomputes every local path from the new base, so calling it again replaces all of them
        /// together.
        /// </summary>
        private static void SetLocalProjectFolder(string folder)
        {
            localProjectFolder = folder;
 
            localConfigProjectFolder = Path.Combine(localProjectFolder, ConfigFolder);
            localConfigWorkspacesProjectFolder = Path.Combine(localConfigProjectFolder, @"Workspaces");
            localDataProjectFolder = Path.Combine(localProjectFolder, DataFolder);
            localStateProjectFolder = Path.Combine(localProjectFolder, StateFolder);
            localWorkingProjectFolder = Path.Combine(localProjectFolder, WorkingFolder);

            // Only these four folders are created here; the Workspaces path is computed but not
            // created by this method.
            Directory.CreateDirectory(localConfigProjectFolder);
            Directory.CreateDirectory(localDataProjectFolder);
            Directory.CreateDirectory(localStateProjectFolder);
            Directory.CreateDirectory(localWorkingProjectFolder);
        }

        /// <summary>
        /// Each assignment goes through the validating private setter. If a path is rejected, the
        /// earlier or lazily defaulted value stays in place, and the Directory.CreateDirectory
        /// calls below create that folder instead.
        /// </summary>
        public static void SetDefaultSharedProjectFolders(string projectFolder)
        {
            SharedDataProjectFolder = Path.Combine(projectFolder, DefaultSharedDataProjectFolder);
            SharedVisualsProjectFolder = Path.Combine(projectFolder, DefaultSharedVisualsProjectFolder);
            SharedVisuals2DBackgroundProjectFolder = Path.Combine(projectFolder, DefaultSharedVisuals2DBackgroundProjectFolder);
            SharedVisuals3DSeafloorProjectFolder = Path.Combine(projectFolder, DefaultSharedVisuals3DSeafloorProjectFolder);
            SharedVisualsObjectsProjectFolder = Path.Combine(projectFolder, DefaultSharedVisualsObjectsProjectFolder);
            SharedVisualsObjects2DOutlinesProjectFolder = Path.Combine(projectFolder, DefaultSharedVisualsObjects2DOutlinesProjectFolder);
            SharedVisualsObjects3DModelsProjectFolder = Path.Combine(projectFolder, DefaultSharedVisualsObjects3DModelsProjectFolder);
            SharedVisualsGISProjectFolder = Path.Combine(projectFolder, DefaultSharedVisualsGisProjectFolder);

            // Creating the deeper folders also creates their parents, so the Visuals and Objects
            // folders exist afterwards even though they are not listed.
            Directory.CreateDirectory(SharedDataProjectFolder);
            Directory.CreateDirectory(SharedVisualsGISProjectFolder);
            Directory.CreateDirectory(SharedVisuals2DBackgroundProjectFolder);
            Directory.CreateDirectory(SharedVisuals3DSeafloorProjectFolder);
            Directory.CreateDirectory(SharedVisualsObjects2DOutlinesProjectFolder);
            Directory.CreateDirectory(SharedVisualsObjects3DModelsProjectFolder);
        }

        /// <summary>
        /// Joins workingFolder with each path. The constants nest under it, for example
        /// C:\W\Shared\3D Lines. When a property returns a rooted path, Path.Combine returns that
        /// path unchanged, so those folders are created at their configured location and
        /// workingFolder is ignored.
        /// </summary>
        public static void CreateProjectSharedFolders(string workingFolder)
        {
            // The first failure stops the remaining creations, and the error is only traced, not
            // rethrown, so callers get no sign that folders are missing.
            try
            {
                string folder = string.Empty;
                folder = Path.Combine(workingFolder, Config.SharedProjectFolder);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // Reading this property can also cache its lazy default in Config as a side effect
                // of the getter.
                folder = Path.Combine(workingFolder, Config.SharedDataProjectFolder);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                folder = Path.Combine(workingFolder, Config.SharedWorkingProjectFolder);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                folder = Path.Combine(workingFolder, Config.Shared3DLinesProjectFolder);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                folder = Path.Combine(workingFolder, Config.SharedVisualsProjectFolder);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                folder = Path.Combine(workingFolder, Config.SharedVisuals2DBackgroundProjectFolder);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                folder = Path.Combine(workingFolder, Config.SharedVisuals3DSeafloorProjectFolder);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                folder = Path.Combine(workingFolder, Config.SharedVisualsObjectsProjectFolder);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                folder = Path.Combine(workingFolder, Config.SharedVisualsObjects2DOutlinesProjectFolder);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                folder = Path.Combine(workingFolder, Config.SharedVisualsObjects3DModelsProjectFolder);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // Reached only if every folder above already existed or was created.
                Trace.WriteLine(@"Shared folders successfully created");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to create one or more of the Shared folders: {0}", ex.Message));
            }
        }

        #endregion

        #region Inter Component EventHandlers

        /// <summary>
        /// Carries the requested station name; raising it changes no Config state, so the handlers
        /// decide what to do.
        /// </summary>
        public static event EventHandler<Common.Events.EventArgs<string>> RequestStationChange;

        public static void NotifyRequestStationChange(object sender, string stationName)
        {
            // Copying the delegate first means an unsubscribe on another thread between the null
            // check and the call cannot cause a null invoke.
            var handler = RequestStationChange;
            handler?.Invoke(sender, new Common.Events.EventArgs<string>(stationName));
        }

        public static event EventHandler<System.EventArgs> SettingsUpdated;

        /// <summary>
        /// Private; raised only from SetIsActive(object, bool).
        /// </summary>
        private static void NotifySettingsUpdated(object sender)
        {
            var handler = SettingsUpdated;
            handler?.Invoke(sender, System.EventArgs.Empty);
        }

        #endregion
    }
}
