/*
 * Edits a Visual3DObjectConfig and shows a preview of it. Setting FileName loads the file into
 * Model3D. Every offset, rotation and scale setter writes to the config, notifies, then reapplies
 * the config's transform to the loaded model. Model3D's setter sizes the three grid lines to the
 * model's bounds plus 10, falling back to 20 when no model is loaded. Load and transform errors
 * are caught: a failed load clears the preview, and a failed transform leaves the identity.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using HelixToolkit.Wpf;

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    public class Visual3DObjectConfigViewModel : Screen
    {
        private readonly IFileSyncService fileService;
        /// <summary>
        /// The config is the caller's own object and is edited directly. Configure3DObjectViewModel
        /// passes in its working Config.
        /// </summary>
        private readonly Visual3DObjectConfig _config;
        private Model3DGroup _model3D;

        public static readonly string Filter = "All supported files|*.3ds;*.lwo;*.obj;*.objx;*.stl;*.off;*.ply;*.xaml|3D Studio (*.3ds)|*.3ds|Lightwave (*.lwo)|*.lwo|Wavefront (*.obj)|*.obj;*.objx|StereoLithography (*.stl)|*.stl|OFF (*.off)|*.off|PolygonFile (*.ply)|*.ply|XAML (*.xaml)|*.xaml";

        /// <summary>
        /// The grid lengths stay at 20 until Model3D is set.
        /// </summary>
        public double GridLineLengthX { get; set; } = 20;
        public double GridLineLengthY { get; set; } = 20;
        public double GridLineLengthZ { get; set; } = 20;

        public Visual3DObjectConfigViewModel(Visual3DObjectConfig config, IFileSyncService fileService)
        {
            DisplayName = "3D Model";
            _config = config;
            this.fileService = fileService;
            ShowPreview();
        }

        public string FileName
        {
            get { return _config.FileName; }
            set
            {
                _config.FileName = value ?? string.Empty;
                ShowPreview();
                NotifyOfPropertyChange(nameof(FileName));
            }
        }

        private void ShowPreview()
        {
            try
            {
                // A blank or missing file returns early and keeps whatever model was previewed
                // before. A load error, by contrast, clears it.
                if (string.IsNullOrWhiteSpace(_config.FileName) || !File.Exists(_config.FileName))
                {
                    return;
                }

                // The extension is lowered before comparing, so .XAML also goes through
                // XamlReader.
                if (Path.GetExtension(_config.FileName).ToLowerInvariant() == ".xaml")
                {
                    using (var reader = XmlReader.Create(_config.FileName))
                    {
                        // If the XAML root is not a Model3DGroup, the as cast yields null and the
                        // preview is cleared.
                        Model3D = XamlReader.Load(reader) as Model3DGroup;
                    }
                    return;
                }

                var modelImporter = new ModelImporter();
                // Any other extension goes to HelixToolkit's ModelImporter, with no dispatcher and
                // freeze set to false, so UpdateTransform can later set the Transform.
                Model3D = modelImporter.Load(_config.FileName, null, false);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                Model3D = null;
            }
        }

        public Model3DGroup Model3D
        {
            get { return _model3D; }
            set
            {
                // Setting the same instance again returns early, so no grid or transform work is
                // redone.
                if (Equals(value, _model3D)) return;
                _model3D = value;
                // A model 4 units wide gives GridLineLengthX 14. With a null model, the ?. chain
                // yields null and ?? supplies 20.
                GridLineLengthX = Model3D?.Bounds.SizeX + 10 ?? 20;
                GridLineLengthY = Model3D?.Bounds.SizeY + 10 ?? 20;
                GridLineLengthZ = Model3D?.Bounds.SizeZ + 10 ?? 20;
                // The grid length properties are plain auto-properties, so their notifications are
                // raised here by hand.
                NotifyOfPropertyChange(() => GridLineLengthX);
                NotifyOfPropertyChange(() => GridLineLengthY);
                NotifyOfPropertyChange(() => GridLineLengthZ);

                // The grid sizes are read from Bounds before the config transform is set on the
                // new model.
                UpdateTransform();

                NotifyOfPropertyChange(nameof(Model3D));
            }
        }

        private void UpdateTransform()
        {
            // Without a loaded model, config edits are kept but nothing is transformed.
            if (_model3D == null) return;
            try
            {
                // The transform is built from the current config against the working geodesy
                // instance. Any exception resets the preview to the identity instead of reaching
                // the calling setter.
                var transform = _config.CreateTransform3D(Geodetics.Geodesy.Instance.Working);
                _model3D.Transform = transform;
            }
            catch
            {
                _model3D.Transform = Transform3D.Identity;
            }
        }

        public Length OffsetX
        {
            get { return _config.Offsets.X; }
            set
            {
                // Each geometry setter stores the value, notifies, and then re-transforms the
                // preview from the whole config.
                _config.Offsets.X = value;
                NotifyOfPropertyChange(nameof(OffsetX));
                UpdateTransform();
            }
        }

        public Length OffsetY
        {
            get { return _config.Offsets.Y; }
            set
            {
                _config.Offsets.Y = value;
                NotifyOfPropertyChange(nameof(OffsetY));
                UpdateTransform();
            }
        }

        public Length OffsetZ
        {
            get { return _config.Offsets.Z; }
            set
            {
                _config.Offsets.Z = value;
                NotifyOfPropertyChange(nameof(OffsetZ));
                UpdateTransform();
            }
        }

        public Angle HeadingRotation
        {
            get { return _config.Rotation.Heading; }
            set
            {
                _config.Rotation.Heading = value;
                NotifyOfPropertyChange(nameof(HeadingRotation));
                UpdateTransform();
            }
        }

        public Angle PitchRotation
        {
            get { return _config.Rotation.Pitch; }
            set
            {
                _config.Rotation.Pitch = value;
                NotifyOfPropertyChange(nameof(PitchRotation));
                UpdateTransform();
            }
        }

        public Angle RollRotation
        {
            get { return _config.Rotation.Roll; }
            set
            {
                _config.Rotation.Roll = value;
                NotifyOfPropertyChange(nameof(RollRotation));
                UpdateTransform();
            }
        }

        public double Scale
        {
            get { return _config.Scale; }
            set
            {
                _config.Scale = value;
                NotifyOfPropertyChange(nameof(Scale));
                UpdateTransform();
            }
        }

        private DelegateResultCommand selectFileCommand;
        public DelegateResultCommand SelectFileCommand
        {
            get { return selectFileCommand ?? (selectFileCommand = new DelegateResultCommand(SelectFile)); }
        }

        private IEnumerable<IResult> SelectFile()
        {
            // The shared static Filter drives the dialog. A null or empty name ends the command
            // with no change.
            var fileName = FileHelpers.GetOpenFileName(Filter, "Open File");
            if (string.IsNullOrEmpty(fileName)) yield break;
            // The name is assigned through the FileName setter so the preview reloads and the
            // notification is raised.
            FileName = fileName;

            yield break;
        }
    }
}
