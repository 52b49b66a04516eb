using Caliburn.Micro;
using System.Collections.Generic;
using IEnumerable = System.Collections.IEnumerable;
using IEnumerator = System.Collections.IEnumerator;

namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// Gallery whose items form one flat list placed by priority rather than grouped into
    /// categories.
    /// </summary>
    public class GalleryDataIg : ControlData
    {
        public GalleryDataIg()
        {
            GalleryItems = new BindableCollection<GalleryItemDataIg>();
        }

        public BindableCollection<GalleryItemDataIg> GalleryItems { get; private set; }

        /// <summary>
        /// Adds the items to the <see cref="GalleryItems"/> collection, using the <see cref="IHavePriority"/> interface
        /// to decide where in the tool collection to insert them. This enables plugins to splice their own entries
        /// into the main application menu.
        /// </summary>
        /// <param name="items">The items.</param>
        public void Add(params GalleryItemDataIg[] items)
        {
            items.Apply(GalleryItems.InsertByPriority);
        }

        /// <summary>
        /// Items not in the collection are skipped without error.
        /// </summary>
        public void Remove(params GalleryItemDataIg[] items)
        {
            foreach (var item in items)
            {
                GalleryItems.Remove(item);
            }
        }

    }
}
