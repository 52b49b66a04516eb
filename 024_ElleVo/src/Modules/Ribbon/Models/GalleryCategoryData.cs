using Caliburn.Micro;

namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// A category of gallery items; its label is the category's caption.
    /// </summary>
    public class GalleryCategoryData : ControlData
    {
        public GalleryCategoryData()
        {
            GalleryItemDataCollection = new BindableCollection<GalleryItemData>();
        }

        public BindableCollection<GalleryItemData> GalleryItemDataCollection { get; private set; }
    }
}
