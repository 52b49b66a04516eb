/*
 * Wraps an OutlineExportConfig for an export dialog. Each property reads and writes the config
 * directly and raises a notification only when the incoming value differs from the stored one.
 * BrowseCommand lets the user pick several outline files and points the output directory at the
 * first file's folder. OkCommand closes the screen with a true result, leaving the caller to read
 * Config. The parameterless constructor starts from a new default OutlineExportConfig.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.LocalizedResources;
using Microsoft.Win32;
using System.IO;

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    public class OutlineExportConfigViewModel : Screen
    {
        public OutlineExportConfig Config { get; }

        public OutlineExportConfigViewModel()
            : this(new OutlineExportConfig())
        { }

        public OutlineExportConfigViewModel(OutlineExportConfig config)
        {
            DisplayName = "Export 2D Outline to GeoJSON";
            // A null config throws here, so the properties can read Config without null checks.
            Config = config ?? throw new ArgumentNullException(nameof(config));
            // The options are copied into a new collection. Adding or removing items in it leaves
            // OutlineExportConfig.ExportFormatOptions unchanged.
            ExportFormatOptions = new ObservableCollection<Tuple<OutlineExportFormat, string>>(OutlineExportConfig.ExportFormatOptions);
        }

        public string[] FileNames
        {
            get { return Config.FileNames; }
            set
            {
                // Arrays compare by reference, so assigning a new array with the same names still
                // stores it and notifies.
                if (Config.FileNames != value)
                {
                    Config.FileNames = value;
                    NotifyOfPropertyChange(nameof(FileNames));
                }
            }
        }

        public double Dx
        {
            get { return Config.Dx; }
            set
            {
                if (Config.Dx != value)
                {
                    Config.Dx = value;
                    NotifyOfPropertyChange(nameof(Dx));
                }
            }
        }

        public double Dy
        {
            get { return Config.Dy; }
            set
            {
                if (Config.Dy != value)
                {
                    Config.Dy = value;
                    NotifyOfPropertyChange(nameof(Dy));
                }
            }
        }

        public double ScaleFactorX
        {
            get { return Config.ScaleFactorX; }
            set
            {
                if (Config.ScaleFactorX != value)
                {
                    Config.ScaleFactorX = value;
                    NotifyOfPropertyChange(nameof(ScaleFactorX));
                }
            }
        }

        public double ScaleFactorY
        {
            get { return Config.ScaleFactorY; }
            set
            {
                if (Config.ScaleFactorY != value)
                {
                    Config.ScaleFactorY = value;
                    NotifyOfPropertyChange(nameof(ScaleFactorY));
                }
            }
        }

        public double MaxError
        {
            get { return Config.MaxError; }
            set
            {
                if (Config.MaxError != value)
                {
                    // The stored value passes through Clamp with bounds 0.001 and 10. For example,
                    // 25 is passed as the value with those bounds before being written to Config.
                    Config.MaxError = value.Clamp(0.0010, 10.0);
                    NotifyOfPropertyChange(nameof(MaxError));
                }
            }
        }

        public ObservableCollection<Tuple<OutlineExportFormat, string>> ExportFormatOptions { get; }

        public OutlineExportFormat ExportFormat
        {
            get { return Config.ExportFormat; }
            set
            {
                if (Config.ExportFormat != value)
                {
                    Config.ExportFormat = value;
                    NotifyOfPropertyChange(nameof(ExportFormat));
                }
            }
        }

        public string OutputDirectory
        {
            get { return Config.OutputDirectory; }
            set
            {
                if (Config.OutputDirectory != value)
                {
                    Config.OutputDirectory = value;
                    NotifyOfPropertyChange(nameof(OutputDirectory));
                }
            }
        }

        /// <summary>
        /// Each read of the property creates a new command object.
        /// </summary>
        public System.Windows.Input.ICommand BrowseCommand => new AsyncDelegateCommand(BrowseAsync);

#pragma warning disable 1998
        /// <summary>
        /// Warning 1998 is silenced because the method never awaits. It runs synchronously and
        /// returns a completed task.
        /// </summary>
        private async Task BrowseAsync()
        {
            var filter = "Outline Files (*.dwg;*.dxf;*.shp;*.veh)|*.dwg;*.dxf;*.shp;*.veh|All Files (*.*)|*.*";
            var dialog = new OpenFileDialog()
            {
                Filter = filter,
                Multiselect = true
            };
            var result = dialog.ShowDialog();
            // GetValueOrDefault turns a null dialog result into false. Changes apply only when the
            // dialog returns true with at least one file.
            if (result.GetValueOrDefault() && dialog.FileNames.Length > 0)
            {
                FileNames = dialog.FileNames;
                // Every successful browse replaces the output directory with the first selected
                // file's folder, overwriting any directory set earlier.
                OutputDirectory = Path.GetDirectoryName(FileNames[0]);
            }
        }
#pragma warning restore 1998

        public System.Windows.Input.ICommand OkCommand => new AsyncDelegateCommand(OkAsync);

#pragma warning disable 1998
        private async Task OkAsync()
        {
            // TryClose(true) closes the screen with a true dialog result.
            TryClose(true);
        }
#pragma warning restore 1998
    }
}
