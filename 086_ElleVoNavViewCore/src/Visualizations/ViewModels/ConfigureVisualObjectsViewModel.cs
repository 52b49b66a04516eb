/*
 * Edits a pair of visual objects, a 2D outline and a 3D model, that share one set of placement
 * settings but keep separate file names. The constructor makes its own VisualObject instances from
 * whichever inputs are given, then loads the editable properties from them, with the shared
 * settings taken from the 2D object. Bound properties hold the edits until Save writes them back.
 * CanSave compares the edits against the 2D object and both file names. The file commands open a
 * dialog that starts in a configured project folder and store the chosen file as a path relative
 * to the current directory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Input;

using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using Microsoft.Win32;

// ReSharper disable CheckNamespace

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    /// <summary>
    /// Configure visuals ViewModel.
    /// </summary>
    /// <seealso cref="SaveableViewModelBase" />
    public class ConfigureVisualObjectsViewModel : SaveableViewModelBase
    {
        /// <summary>
        /// Working values edited by the view; nothing here reaches Visual2DObject or Visual3DObject
        /// until Save runs.
        /// </summary>
        private bool useVisual;
        private string fileName2D;
        private string fileShortName2D;
        private string fileName3D;
        private string fileShortName3D;
        private Engineering3D offsets;
        private Rotation3D orientation;
        private VisualObject.RotationTypes rotationType;
        private Scale scaleFactor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureVisualObjectsViewModel"/> class.
        /// </summary>
        /// <param name="visual2DObject">The 2D visual.</param>
        /// <param name="visual3DObject">The 3D visual.</param>
        public ConfigureVisualObjectsViewModel(VisualObject visual2DObject, VisualObject visual3DObject)
        {
            // Each given input is passed to the VisualObject constructor and the new instance is
            // kept. When only one input is given, the other object is built from it, so both start
            // with the same placement settings.
            if (visual2DObject != null)
            {
                Visual2DObject = new VisualObject(visual2DObject);
                if (visual3DObject == null)
                {
                    // A missing 3D input is built from the 2D input with its file name cleared, so
                    // it carries only the shared settings.
                    Visual3DObject = new VisualObject(visual2DObject);
                    Visual3DObject.FileName = string.Empty;
                }
            }

            if (visual3DObject != null)
            {
                Visual3DObject = new VisualObject(visual3DObject);
                if (visual2DObject == null)
                {
                    // A missing 2D input is built from the 3D input with its file name cleared,
                    // mirroring the case above.
                    Visual2DObject = new VisualObject(visual3DObject);
                    Visual2DObject.FileName = string.Empty;
                }
            }

            // With no inputs both objects come from the parameterless constructor. In every branch
            // both objects end up non-null, which the reads below and every Save and CanSave rely
            // on.
            if (visual2DObject == null && visual3DObject == null)
            {
                Visual2DObject = new VisualObject();
                Visual3DObject = new VisualObject();
            }

            // Shared settings are read only from the 2D object. When both inputs are given, the 3D
            // object's own values for them are not shown, and Save overwrites one only when it
            // finds the matching 2D value changed.
            UseVisual = Visual2DObject.UseVisual;
            FileName2D = Visual2DObject.FileName;
            FileName3D = Visual3DObject.FileName;
            // Offsets, orientation and scale are held as new instances built from the 2D object's
            // values, so edits go to objects distinct from the ones CanSave compares against.
            Offsets = new Engineering3D(Visual2DObject.Offsets);
            Orientation = new Rotation3D(Visual2DObject.Orientation);
            RotationType = Visual2DObject.RotationType;
            ScaleFactor = new Scale(Visual2DObject.ScaleFactor);
        }

        /// <summary>
        /// These are the objects Save writes to. They are always the instances created in the
        /// constructor, never the arguments themselves.
        /// </summary>
        public VisualObject Visual2DObject { get; set; }

        public VisualObject Visual3DObject { get; set; }

        #region Binding properties

        /// <summary>
        /// Gets or sets a value indicating whether the 2D and/or 3D visual is to be used.
        /// </summary>
        /// <value><c>true</c> if use visual; otherwise, <c>false</c>.</value>
        public bool UseVisual
        {
            get => useVisual;

            set
            {
                // The value is stored and announced without an equality check. IsUsed is announced
                // too, because it is computed from UseVisual and has no setter of its own.
                useVisual = value;
                OnPropertyChanged(nameof(UseVisual));
                OnPropertyChanged(nameof(IsUsed));
            }
        }

        /// <summary>
        /// Gets the value indicating whether the 2D and/or 3D visual is to be used, for use by the content switch binding.
        /// </summary>
        public bool IsUsed => UseVisual;

        public string FileName2D
        {
            get => fileName2D;

            set
            {
                // Only a real change updates the short name and raises the notification. An empty
                // or whitespace name gives an empty short name; any other name goes through
                // CompactPath with a limit of 32.
                if (fileName2D != value)
                {
                    fileName2D = value;
                    if (string.IsNullOrWhiteSpace(fileName2D))
                    {
                        FileShortName2D = string.Empty;
                    }
                    else
                    {
                        FileShortName2D = FileHelpers.CompactPath(fileName2D, 32);
                    }

                    OnPropertyChanged(nameof(FileName2D));
                }
            }
        }

        public string FileShortName2D
        {
            get => fileShortName2D;

            set
            {
                if (fileShortName2D != value)
                {
                    fileShortName2D = value;
                    OnPropertyChanged(nameof(FileShortName2D));
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as FileName2D, keeping FileShortName3D in step.
        /// </summary>
        public string FileName3D
        {
            get => fileName3D;

            set
            {
                if (fileName3D != value)
                {
                    fileName3D = value;
                    if (string.IsNullOrWhiteSpace(fileName3D))
                    {
                        FileShortName3D = string.Empty;
                    }
                    else
                    {
                        FileShortName3D = FileHelpers.CompactPath(fileName3D, 32);
                    }

                    OnPropertyChanged(nameof(FileName3D));
                }
            }
        }

        public string FileShortName3D
        {
            get => fileShortName3D;

            set
            {
                if (fileShortName3D != value)
                {
                    fileShortName3D = value;
                    OnPropertyChanged(nameof(FileShortName3D));
                }
            }
        }

        public Engineering3D Offsets
        {
            get => offsets;

            set
            {
                // Unlike the file name properties, this setter raises no change notification; it
                // only stores a value that differs. Orientation and RotationType follow the same
                // pattern.
                if (offsets != value)
                {
                    offsets = value;
                }
            }
        }

        public Rotation3D Orientation
        {
            get => orientation;

            set
            {
                if (orientation != value)
                {
                    orientation = value;
                }
            }
        }

        /// <summary>
        /// Rotation Type choices.
        /// </summary>
        /// <value>The rotation type choices.</value>
        public IEnumerable<Tuple<VisualObject.RotationTypes, string>> RotationTypeOptions
        {
            get
            {
                // Value and label pairs for the rotation type choice; a new sequence is produced
                // on each enumeration.
                yield return Tuple.Create(VisualObject.RotationTypes.Grid, "Grid");
                yield return Tuple.Create(VisualObject.RotationTypes.True, "True");
            }
        }

        public VisualObject.RotationTypes RotationType
        {
            get => rotationType;

            set
            {
                if (rotationType != value)
                {
                    rotationType = value;
                }
            }
        }

        public Scale ScaleFactor
        {
            get => scaleFactor;

            set
            {
                // An equal value is ignored. A different one goes through MathHelpers.Clamp with
                // coefficient bounds 1E-08 and 100000 before it is stored, so the stored scale can
                // differ from the value that was set.
                if (scaleFactor != value)
                {
                    scaleFactor = MathHelpers.Clamp(value, Scale.FromCoefficient(1E-08), Scale.FromCoefficient(100000));
                }
            }
        }
        #endregion

        #region SaveableViewModelBase implementation

        /// <summary>
        /// Saves this instance.
        /// </summary>
        public override void Save()
        {
            // File names are saved separately, each to its own object.
            if (Visual2DObject.FileName != FileName2D)
            {
                Visual2DObject.FileName = FileName2D;
            }

            if (Visual3DObject.FileName != FileName3D)
            {
                Visual3DObject.FileName = FileName3D;
            }

            // Each shared setting is compared against the 2D object only. When it differs, both
            // objects receive it, so after Save the 3D object matches the 2D one for that setting.
            if (Visual2DObject.UseVisual != UseVisual)
            {
                Visual2DObject.UseVisual = UseVisual;
                Visual3DObject.UseVisual = UseVisual;
            }

            if (Visual2DObject.Offsets != Offsets)
            {
                // Each object gets its own new Engineering3D built from Offsets rather than one
                // shared instance; orientation and scale are handled the same way below.
                Visual2DObject.Offsets = new Engineering3D(Offsets);
                Visual3DObject.Offsets = new Engineering3D(Offsets);
            }

            if (!Visual2DObject.Orientation.Equals(Orientation))
            {
                Visual2DObject.Orientation = new Rotation3D(Orientation);
                Visual3DObject.Orientation = new Rotation3D(Orientation);
            }

            if (Visual2DObject.RotationType != RotationType)
            {
                Visual2DObject.RotationType = RotationType;
                Visual3DObject.RotationType = RotationType;
            }

            if (Visual2DObject.ScaleFactor != ScaleFactor)
            {
                Visual2DObject.ScaleFactor = new Scale(ScaleFactor);
                Visual3DObject.ScaleFactor = new Scale(ScaleFactor);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has been changed.
        /// </summary>
        /// <value><c>true</c> if this instance has been changed; otherwise, <c>false</c>.</value>
        public override bool CanSave => Visual2DObject.UseVisual != UseVisual ||
                                        Visual2DObject.FileName != FileName2D ||
                                        Visual3DObject.FileName != FileName3D ||
                                        Visual2DObject.Offsets != Offsets ||
                                        !Visual2DObject.Orientation.Equals(Orientation) ||
                                        Visual2DObject.RotationType != RotationType ||
                                        Visual2DObject.ScaleFactor != ScaleFactor;

        /// <summary>
        /// Revert does nothing for this view model.
        /// </summary>
        public override void Revert()
        { }

        #endregion

        #region 2D File selection handling
        /// <summary>
        /// Created on first access and reused afterwards. Running it opens the 2D file dialog, and
        /// CanSelectFile always allows that.
        /// </summary>
        private RelayCommand select2DFileCommand;

        /// <summary>
        /// Get the command to select a 2D file.
        /// </summary>
        public ICommand Select2DFileCommand =>
            select2DFileCommand ?? (select2DFileCommand = new RelayCommand(param => Select2DFile(), param => CanSelectFile()));

        /// <summary>
        /// Select a 2D visual file.
        /// </summary>
        private void Select2DFile()
        {
            // Find the a root folder if we have one
            FileHelpers.GetAbsolutePathAndFile(Config.SharedVisualsObjects2DOutlinesProjectFolder, FileName2D, out var directory, out var filename);

            // Configure open file dialog box
            var dlg = new OpenFileDialog()
            {
                InitialDirectory = directory,
                FileName = filename,
                DefaultExt = ".dwg",
                Filter = "2D Files (*.dwg,*.dxf)|*.dwg;*.dxf",
                RestoreDirectory = true
            };

            // Show dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result.GetValueOrDefault() && dlg.FileName != null)
            {
                // The extension is checked again, ignoring case. A name that does not end in .dwg
                // or .dxf leaves FileName2D unchanged.
                if (dlg.FileName.EndsWith(".dwg", true, CultureInfo.InvariantCulture) ||
                    dlg.FileName.EndsWith(".dxf", true, CultureInfo.InvariantCulture))
                {
                    // Store the file relative to the current directory
                    FileName2D = FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), dlg.FileName);
                }
            }
        }
        #endregion

        #region 3D File selection handling
        /// <summary>
        /// Built once on first access, like the 2D command.
        /// </summary>
        private RelayCommand select3DFileCommand;

        /// <summary>
        /// Get the command to select a 3D file.
        /// </summary>
        public ICommand Select3DFileCommand =>
            select3DFileCommand ?? (select3DFileCommand = new RelayCommand(param => Select3DFile(), param => CanSelectFile()));

        /// <summary>
        /// Select a 3D visual file.
        /// </summary>
        private void Select3DFile()
        {
            // Find the a root folder if we have one
            FileHelpers.GetAbsolutePathAndFile(Config.SharedVisualsObjects3DModelsProjectFolder, FileName3D, out var directory, out var filename);

            // Configure open file dialog box
            var dlg = new OpenFileDialog()
            {
                InitialDirectory = directory,
                FileName = filename,
                DefaultExt = ".xaml",
                Filter = "3D model files (*.xaml;*.3ds;*.obj;*.lwo;*.stl)|*.xaml;*.3ds;*.obj;*.objz;*.lwo;*.stl",
                RestoreDirectory = true
            };

            // Show dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result.GetValueOrDefault() && dlg.FileName != null)
            {
                // The accepted extensions match the dialog filter pattern, including .objz, and
                // each check ignores case. Any other name leaves FileName3D unchanged. An accepted
                // path is stored relative to the working directory at the moment of selection.
                if (dlg.FileName.EndsWith(".xaml", true, CultureInfo.InvariantCulture) ||
                    dlg.FileName.EndsWith(".3ds", true, CultureInfo.InvariantCulture) ||
                    dlg.FileName.EndsWith(".obj", true, CultureInfo.InvariantCulture) ||
                    dlg.FileName.EndsWith(".objz", true, CultureInfo.InvariantCulture) ||
                    dlg.FileName.EndsWith(".lwo", true, CultureInfo.InvariantCulture) ||
                    dlg.FileName.EndsWith(".stl", true, CultureInfo.InvariantCulture))
                {
                    // Store the file relative to the current directory
                    FileName3D = FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), dlg.FileName);
                }
            }
        }
        #endregion

        #region File selection handling

        /// <summary>
        /// Determines whether a file can be selected.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can select a file; otherwise, <c>false</c>.
        /// </returns>
        private bool CanSelectFile()
        {
            // No condition restricts selection, so both select commands are always enabled.
            return true;
        }
        #endregion

        #region Clear Selected File commands
        /// <summary>
        /// Each clear command is enabled only while its file name is non-empty. Running it sets the
        /// name to an empty string, and through the setter that also empties the short name.
        /// </summary>
        private RelayCommand clearSelected2DFile;
        private RelayCommand clearSelected3DFile;

        /// <summary>
        /// Get the command to clear the selected file.
        /// </summary>
        public ICommand ClearSelected2DFile =>
            clearSelected2DFile ?? (clearSelected2DFile = new RelayCommand(param => FileName2D = string.Empty, param => !string.IsNullOrEmpty(FileName2D)));

        /// <summary>
        /// Get the command to clear the selected file.
        /// </summary>
        public ICommand ClearSelected3DFile =>
            clearSelected3DFile ?? (clearSelected3DFile = new RelayCommand(param => FileName3D = string.Empty, param => !string.IsNullOrEmpty(FileName3D)));

        #endregion

    }
}
