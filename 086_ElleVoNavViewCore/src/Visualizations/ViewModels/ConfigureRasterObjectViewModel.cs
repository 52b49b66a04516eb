/*
 * Binds a raster image object's file name, pixel offsets and scale directly to the RasterObject.
 * Every edit lands on the model at once; this screen has no save or revert step. The preview
 * ImageSource is reloaded from the model's file name in three places: at construction, when
 * FileName changes, and after a file is picked through SelectFileCommand. Load errors are
 * swallowed, so a failed load leaves the previous image in place.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.NavViewCore.LocalizedResources;

namespace ElleVo.NavViewCore.Visualizations.ViewModels
{
    public class ConfigureRasterObjectViewModel : Screen
    {
        private readonly IFileSyncService fileService;
        private readonly RasterObject model;

        public ConfigureRasterObjectViewModel(RasterObject model, IFileSyncService fileSyncService)
        {
            this.model = model;
            fileService = fileSyncService;

            LoadImage();
        }

        public string FileName
        {
            get { return model.FileName; }
            set
            {
                // An unchanged name returns early, so the image is not reloaded and no
                // notification is raised.
                if (model.FileName == value) return;
                model.FileName = value;
                NotifyOfPropertyChange(nameof(FileName));
                LoadImage();
            }
        }

        public double PixelOffsetX
        {
            get { return model.PixelOffsetX; }
            set
            {
                // Unlike FileName, the offset and scale setters raise a notification even when the
                // value is unchanged.
                model.PixelOffsetX = value;
                NotifyOfPropertyChange(nameof(PixelOffsetX));
            }
        }

        public double PixelOffsetY
        {
            get { return model.PixelOffsetY; }
            set
            {
                model.PixelOffsetY = value;
                NotifyOfPropertyChange(nameof(PixelOffsetY));
            }
        }

        public double ImageScale
        {
            get { return model.Scale; }
            set
            {
                model.Scale = value;
                NotifyOfPropertyChange(nameof(ImageScale));
            }
        }

        private void LoadImage()
        {
            // Any exception from the repository, such as a missing or unreadable file, is
            // discarded. ImageSource then keeps the image it last held, or null if none has loaded
            // yet.
            try
            {
                ImageSource = ImageSourceRepository.LoadImageSource(model.FileName);
            }
            catch { }
        }

        private ImageSource imageSource;
        public ImageSource ImageSource
        {
            get { return imageSource; }
            set
            {
                imageSource = value;
                NotifyOfPropertyChange(nameof(ImageSource));
            }
        }

        private DelegateResultCommand selectFileCommand;
        public DelegateResultCommand SelectFileCommand
        {
            // The command is created on first access and the same instance is reused afterwards.
            get { return selectFileCommand ?? (selectFileCommand = new DelegateResultCommand(SelectFile)); }
        }

        private IEnumerable<IResult> SelectFile()
        {
            var filter = "All Files (*.*)|*.*|Image Files (*.png;*.jpg;*.bmp;*.tif;*.gif;*.ico)|*.png;*.jpg;*.bmp;*.tif;*.gif;*.ico";
            var fileName = FileHelpers.GetOpenFileName(filter, "Open File");
            // A null or empty name ends the command without changing the model or the preview.
            if (string.IsNullOrEmpty(fileName)) yield break;
            // The new name is written to the model directly rather than through the FileName
            // setter. The preview is reloaded explicitly on the next line.
            model.FileName = fileName;
            LoadImage();

            yield break;
        }
    }
}
