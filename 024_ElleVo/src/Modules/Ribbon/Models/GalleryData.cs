/*
 * Holds the bindable state of a gallery of GalleryItemData entries: a category collection, the
 * selected item, whether filtering is allowed and a minimum column count. Unlike the generic
 * GalleryData<T>, the category collection is created once in the constructor and exposed without a
 * setter, so callers add and remove categories instead of replacing it. Each setter stores the
 * value and raises a change notification only when the new value differs from the stored one.
 */
using Caliburn.Micro;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace ElleVo.Modules.Ribbon.Models
{
    public class GalleryData : ControlData
    {
        private BindableCollection<GalleryCategoryData> _controlDataCollection;
        private GalleryItemData _selectedItem;
        private bool _canUserFilter;
        private int minColumnCount;

        public GalleryData()
        {
            _controlDataCollection = new BindableCollection<GalleryCategoryData>();
            // The column count starts at one. The setter enforces no lower bound, so zero or
            // negative values are stored as given.
            minColumnCount = 1;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BindableCollection<GalleryCategoryData> CategoryDataCollection
        {
            get { return _controlDataCollection; }
        }

        public GalleryItemData SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("SelectedItem"));
                }
            }
        }

        public bool CanUserFilter
        {
            get { return _canUserFilter; }
            set
            {
                if (_canUserFilter != value)
                {
                    _canUserFilter = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("CanUserFilter"));
                }
            }
        }
        /// <summary>
        /// Minimum number of columns the gallery can display
        /// </summary>
        public int MinColumnCount
        {
            get { return minColumnCount; }
            set
            {
                if (value != minColumnCount)
                {
                    minColumnCount = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("MinColumnCount"));
                }
            }
        }
    }
}
