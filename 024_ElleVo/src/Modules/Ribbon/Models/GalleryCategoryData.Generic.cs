using Caliburn.Micro;

namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// A category of gallery items of type T; its label is the category's caption.
    /// </summary>
    public class GalleryCategoryData<T> : ControlData
    {
        public GalleryCategoryData()
        {
            GalleryItemDataCollection = new BindableCollection<T>();
        }

        public BindableCollection<T> GalleryItemDataCollection { get; private set; }
    }
}
