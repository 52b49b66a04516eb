/*
 * Binds the graphics settings of one frame to the view: each property reads and writes the wrapped
 * FrameGraphicsConfig directly and raises a change notification. The two Browse methods are
 * Caliburn coroutines that show a file dialog and store the chosen path relative to the current
 * working directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.ConnectionService.ArticulatedFrameConnection.Models;
using ElleVo.Common.Helpers;
using Microsoft.Win32;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.ViewModels
{
    class FrameGraphicsConfigViewModel : PropertyChangedBase
    {
        public FrameGraphicsConfigViewModel(FrameGraphicsConfig config)
        {
            // A null model is rejected so every property can read Config unchecked.
            Config = config ?? throw new ArgumentNullException(nameof(config));
        }



        public FrameGraphicsConfig Config { get; }

        public string Outline2DFileName
        {
            get => Config.Outline2DFileName;
            set
            {
                // Unchanged values are skipped, so no notification is raised for them.
                if (Config.Outline2DFileName == value)
                {
                    return;
                }

                Config.Outline2DFileName = value;
                NotifyOfPropertyChange(nameof(Outline2DFileName));
            }
        }

        public bool ShowReferencePoints
        {
            get => Config.ShowReferencePoints;
            set
            {
                // Unlike the other setters there is no equality check, so every assignment raises
                // a notification.
                Config.ShowReferencePoints = value;
                NotifyOfPropertyChange(nameof(ShowReferencePoints));
            }
        }

        public Color Color
        {
            get => Config.Color;
            set
            {
                if (Config.Color == value)
                {
                    return;
                }

                Config.Color = value;
                NotifyOfPropertyChange(nameof(Color));
            }
        }

        public string Model3DFileName
        {
            get => Config.Model3DFileName;
            set
            {
                if (Config.Model3DFileName == value)
                {
                    return;
                }

                Config.Model3DFileName = value;
                NotifyOfPropertyChange(nameof(Model3DFileName));
            }
        }

        public IEnumerable<IResult> Browse2DFileName()
        {
            var ofd = new OpenFileDialog { Title = "Select Frame Outline", Filter = "All Background File Types (*.dwg,*.dxf)|*.dwg;*.dxf|AutoCad Files (*.dwg,*.dxf)|*.dwg;*.dxf", CheckFileExists = true };

            // Yields the dialog to the coroutine runner; the code below runs once it has closed.
            yield return Framework.Results.Show.CommonDialog(ofd);

            // An empty file name means no file was chosen, so the stored path is left as it is.
            if (string.IsNullOrEmpty(ofd.FileName))
            {
                yield break;
            }

            // Stored relative to the process working directory, so the value depends on where the
            // program was started.
            Outline2DFileName = FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), ofd.FileName);
        }

        public IEnumerable<IResult> Browse3DFileName()
        {
            var ofd = new OpenFileDialog { Title = "Select Frame 3D Model", Filter = "3D model files (*.xaml;*.3ds;*.obj;*.lwo;*.stl)|*.xaml;*.3ds;*.obj;*.objz;*.lwo;*.stl", CheckFileExists = true };

            yield return Framework.Results.Show.CommonDialog(ofd);

            if (string.IsNullOrEmpty(ofd.FileName))
            {
                yield break;
            }

            // Same relative-path rule as the outline file.
            Model3DFileName = FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), ofd.FileName);
        }
    }
}
