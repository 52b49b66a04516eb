using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace ElleVo.BigTextView.Models
{
    /// <summary>
    /// The text items that modules offer to the big text displays: each module adds its root items,
    /// and the displays pick from those and everything under them.
    /// </summary>
    [Export(typeof(ITextItemService))]
    public class TextItemService : ITextItemService
    {
        private readonly object syncLock = new object();
        private readonly List<TextItem> items = new List<TextItem>();

        public IEnumerable<TextItem> Items
        {
            get
            {
                lock (syncLock)
                {
                    return items.ToArray();
                }
            }
        }

        public IEnumerable<TextItem> AllItems => Items.SelectMany(i => i.All).ToArray();

        public void Add(params TextItem[] newItems)
        {
            lock (syncLock)
            {
                items.AddRange(newItems.Where(i => i != null && !items.Contains(i)));
            }
        }

        public bool Remove(TextItem item)
        {
            lock (syncLock)
            {
                return items.Remove(item);
            }
        }
    }
}
