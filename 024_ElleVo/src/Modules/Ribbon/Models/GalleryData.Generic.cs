/*
 * Holds the bindable state of a gallery whose items have type T: its categories, the selected item
 * and whether the user may filter. The category collection is created on first read and can be
 * replaced as a whole. SelectedItem and CanUserFilter raise change notifications through
 * OnPropertyChanged only when the value actually changes.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using Caliburn.Micro;

namespace ElleVo.Modules.Ribbon.Models
{
    public class GalleryData<T> : ControlData
    {
        private BindableCollection<GalleryCategoryData<T>> _controlDataCollection;
        private T _selectedItem;
        private bool _canUserFilter;

        /// <summary>
        /// Content visibility tells designer serializers to write the collection's items rather
        /// than the collection reference.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BindableCollection<GalleryCategoryData<T>> CategoryDataCollection
        {
            get
            {
                if (_controlDataCollection is null)
                {
                    _controlDataCollection = new BindableCollection<GalleryCategoryData<T>>();
                }

                return _controlDataCollection;
            }

            // Null may be assigned; the next read then creates a fresh empty collection in its
            // place.
            set
            {
                _controlDataCollection = value;
            }
        }

        public T SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // The static object.Equals compares by value and handles null, so setting an equal
                // value, such as the same int twice, raises no notification.
                if (!Equals(value, _selectedItem))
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
    }
}
