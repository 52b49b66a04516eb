/*
 * Editable view model over a GeoTiffLayerConfig. Each property reads and writes straight through
 * to the wrapped object, so edits change it immediately. Change notifications are raised for name,
 * file name, opacity and transparency mask, but not for category or sequence number. Picking a
 * file through the command stores its path relative to the current directory and renames the layer
 * after the file.
 */
namespace ElleVo.Gis.GeoTiff.ViewModels
{
    using Caliburn.Micro;
    using ElleVo.Common.Commands;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Helpers;
    using ElleVo.Framework;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using OpenFileDialog = Microsoft.Win32.OpenFileDialog;

    internal class GeoTiffLayerConfigViewModel : Screen
    {
        public GeoTiffLayerConfigViewModel(GeoTiffLayerConfig config)
        {
            this.Config = config;
        }

        public GeoTiffLayerConfig Config { get; }

        public string Name
        {
            get
            {
                return this.Config.Name;
            }

            set
            {
                // Skipping equal values stops a notification from firing on every identical write.
                if (this.Config.Name == value)
                {
                    return;
                }

                this.Config.Name = value;
                this.NotifyOfPropertyChange(nameof(this.Name));
            }
        }

        public string Category
        {
            get
            {
                return this.Config.Category;
            }
            set
            {
                this.Config.Category = value;
            }
        }


        public string FileName
        {
            get
            {
                return this.Config.FileName;
            }

            set
            {
                if (this.Config.FileName == value)
                {
                    return;
                }

                // The path is made relative to the working directory at the time of selection,
                // which is also what File.Exists resolves relative names against.
                this.Config.FileName = FileHelpers.RelativePathTo(Directory.GetCurrentDirectory(), value);
                // The layer name is the selected path without folder or extension, so
                // "C:\maps\site.tif" gives "site". It goes through the Name setter so its
                // notification fires.
                this.Name = Path.GetFileNameWithoutExtension(value);
                this.NotifyOfPropertyChange(nameof(this.FileName));
            }
        }

        public ICommand SelectFileCommand
        {
            get
            {
                // A new command object is created each time the property is read.
                return new AsyncDelegateCommand(this.SelectFileAsync);
            }
        }

        private Task SelectFileAsync()
        {
            // CheckFileExists makes the dialog refuse file names that do not exist, and
            // Multiselect false limits the choice to one file.
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Title = "Select GeoTIFF/Raster Image",
                DefaultExt = ".tif",
                Filter = GeoTiffLayerConfig.SupportedFilesFilter,
                Multiselect = false,
                CheckFileExists = true,
            };

            // GetValueOrDefault maps a null result to false, so FileName is set only when the
            // dialog returns true.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                this.FileName = dialog.FileName;
            }

            // The dialog runs synchronously on the calling thread, and the completed task only
            // fits the async command signature.
            return Task.CompletedTask;
        }

        public int SequenceNumber
        {
            get
            {
                return this.Config.SequenceNumber;
            }
            set
            {
                this.Config.SequenceNumber = value;
            }
        }

        public double Opacity
        {
            get
            {
                return this.Config.Opacity;
            }
            set
            {
                // The new value is compared using the EQ extension with an epsilon of 0.1 instead
                // of exact equality. A value treated as equal under that tolerance is dropped
                // without updating the config or notifying.
                if (this.Config.Opacity.EQ(value, (RealExtensions.Epsilon)0.1))
                {
                    return;
                }

                this.Config.Opacity = value;
                this.NotifyOfPropertyChange(nameof(this.Opacity));
            }
        }

        public Color TransparencyMask
        {
            get
            {
                return this.Config.TransparencyMask;
            }
            set
            {
                if (value == this.TransparencyMask)
                {
                    return;
                }

                this.Config.TransparencyMask = value;
                this.NotifyOfPropertyChange(nameof(this.TransparencyMask));
            }
        }
    }
}
