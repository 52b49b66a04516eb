using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;

using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using ElleVo.Framework;
using Microsoft.Win32;

// ReSharper disable CheckNamespace

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    /// <summary>
    /// Configure visual object ViewModel.
    /// </summary>
    /// <seealso cref="SaveableScreen" />
    public class ConfigureVisualObjectViewModel : SaveableScreen
    {
        /// <summary>
        /// Picks the file filter and default extension for the dialog; any value other than
        /// Visual2D gets the 3D model filter.
        /// </summary>
        public enum VisualTypes
        {
            Visual2D,
            Visual3D,
            VisualSymbol
        }

        private VisualObject visualObject;
        private bool useVisual;
        private string fileName;
        private string fileShortName;
        private Engineering3D offsets;
        private Rotation3D orientation;
        private VisualObject.RotationTypes rotationType;
        private Scale scaleFactor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureVisualObjectViewModel"/> class.
        /// </summary>
        /// <param name="visualObject">The visual object.</param>
        /// <param name="visualType">The visual type.</param>
        public ConfigureVisualObjectViewModel(VisualObject visualObject, VisualTypes visualType)
             : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            this.VisualObject = visualObject;
            VisualType = visualType;
        }

        private VisualTypes VisualType { get; set; }

        /// <summary>
        /// Setting the object reloads every editable field from it, which is also how RevertChanges
        /// discards edits.
        /// </summary>
        private VisualObject VisualObject
        {
            get => visualObject;

            set
            {
                visualObject = value;
                // The object must be non-null; its members are read with no check.
                UseVisual = visualObject.UseVisual;
                FileName = visualObject.FileName;
                // Copies keep edits on this screen away from the visual object until SaveChanges.
                Offsets = new Engineering3D(visualObject.Offsets);
                Orientation = new Rotation3D(visualObject.Orientation);
                RotationType = visualObject.RotationType;
                ScaleFactor = new Scale(visualObject.ScaleFactor);
            }
        }

        #region Binding properties

        /// <summary>
        /// Gets or sets a value indicating whether the visual is to be used.
        /// </summary>
        /// <value><c>true</c> if to be used; otherwise, <c>false</c>.</value>
        public bool UseVisual
        {
            get => useVisual;

            set
            {
                useVisual = value;
                NotifyOfPropertyChange(() =>UseVisual);
                NotifyOfPropertyChange(() => IsUsed);
            }
        }

        // ReSharper disable once UnusedMember.Global, used for content switch binding
        public bool IsUsed => UseVisual;

        public string FileName
        {
            get => fileName;

            set
            {
                // Only a real change updates the short name and raises a change notice.
                if (fileName != value)
                {
                    fileName = value;
                    if (string.IsNullOrWhiteSpace(fileName))
                    {
                        FileShortName = string.Empty;
                    }
                    else
                    {
                        // Display form of the path, at most 32 characters long.
                        FileShortName = FileHelpers.CompactPath(fileName, 32);
                    }
                    NotifyOfPropertyChange(() => FileName);
                }
            }
        }

        public string FileShortName
        {
            get => fileShortName;

            set
            {
                if (fileShortName != value)
                {
                    fileShortName = value;
                    NotifyOfPropertyChange(() => FileShortName);
                }
            }
        }

        public Engineering3D Offsets
        {
            get => offsets;

            set
            {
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
                if (scaleFactor != value)
                {
                    scaleFactor = value;
                }
            }
        }
        #endregion

        #region SaveableScreen override implementation

        /// <summary>
        /// Saves the object edited.
        /// </summary>
        public override void SaveChanges()
        {
            // Only values that differ are written back, and reference values are written as new
            // copies so this screen and the object share none of them.
            if (visualObject.UseVisual != UseVisual)
            {
                visualObject.UseVisual = UseVisual;
            }

            if (visualObject.FileName != FileName)
            {
                visualObject.FileName = FileName;
            }

            if (visualObject.Offsets != Offsets)
            {
                visualObject.Offsets = new Engineering3D(Offsets);
            }

            if (!visualObject.Orientation.Equals(Orientation))
            {
                visualObject.Orientation = new Rotation3D(Orientation);
            }

            if (visualObject.RotationType != RotationType)
            {
                visualObject.RotationType = RotationType;
            }

            if (visualObject.ScaleFactor != ScaleFactor)
            {
                visualObject.ScaleFactor = new Scale(ScaleFactor);
            }
        }

        /// <summary>
        /// Determines whether the screen has changes that can be saved.
        /// </summary>
        /// <returns><c>true</c> if changes can be saved; otherwise, <c>false</c>.</returns>
        public override bool HasChanges() => VisualObject.UseVisual != UseVisual ||
                                             VisualObject.FileName != FileName ||
                                             VisualObject.Offsets != Offsets ||
                                             !VisualObject.Orientation.Equals(Orientation) ||
                                             VisualObject.RotationType != RotationType ||
                                             VisualObject.ScaleFactor != ScaleFactor;

        /// <summary>
        /// Revert any unsaved changes.
        /// </summary>
        public override void RevertChanges()
        {
            // Reassigning the same object runs the property setter, which reloads all fields from
            // its saved state.
            VisualObject = visualObject;
        }
        #endregion

        #region File selection handling
        private RelayCommand selectFileCommand;

        /// <summary>
        /// Get the command to select a file.
        /// </summary>
        public ICommand SelectFileCommand => selectFileCommand ?? (selectFileCommand = new RelayCommand(param => SelectFile(), param => CanSelectFile()));

        /// <summary>
        /// Select a file.
        /// </summary>
        private void SelectFile()
        {
            // Configure open file dialog box
            var dlg = new OpenFileDialog
            {
                FileName = FileName,
                DefaultExt = (VisualType == VisualTypes.Visual2D ? ".dwg" : ".xaml"),
                Filter = VisualType == VisualTypes.Visual2D ? "2D Files (*.dwg)|*.dwg" : "3D model files (*.xaml;*.3ds;*.obj;*.lwo;*.stl)|*.xaml;*.3ds;*.obj;*.objz;*.lwo;*.stl",
                RestoreDirectory = true
            };

            // Show dialog box
            var result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result.GetValueOrDefault() && dlg.FileName != null)
            {
                // Store the file relative to the current directory
                FileName = FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), dlg.FileName);
            }
        }

        /// <summary>
        /// Determines whether a file can be selected.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can select a file; otherwise, <c>false</c>.
        /// </returns>
        private bool CanSelectFile()
        {
            // Selecting a file is always allowed.
            return true;
        }
        #endregion

        #region Clear commands
        private RelayCommand clearVisualCommand;

        /// <summary>
        /// Get the command to clear the visual.
        /// </summary>
        public ICommand ClearVisualCommand =>
            clearVisualCommand ?? (clearVisualCommand = new RelayCommand(param => FileName = string.Empty, param => !string.IsNullOrEmpty(FileName)));
        #endregion

    }
}
