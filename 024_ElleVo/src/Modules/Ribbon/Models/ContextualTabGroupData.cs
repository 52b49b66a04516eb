using System.Collections;
using System.Collections.Generic;
using Caliburn.Micro;

namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// A group of contextual ribbon tabs, shown only while its context (e.g. a map) is active.
    /// Enumerating it yields its tabs.
    /// </summary>
    public class ContextualTabGroupData : PropertyChangedBase, IEnumerable<TabData>
    {
        private string header;
        private bool isVisible;

        public ContextualTabGroupData(string header)
        {
            this.header = header;
            TabDataCollection = new BindableCollection<TabData>();
        }

        public string Header
        {
            get { return header; }
            set { Set(ref header, value); }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { Set(ref isVisible, value); }
        }

        public IObservableCollection<TabData> TabDataCollection { get; private set; }

        /// <summary>
        /// Adds the tabs by their priority.
        /// </summary>
        public void Add(params TabData[] items)
        {
            items.Apply(TabDataCollection.InsertByPriority);
        }

        public void Remove(params TabData[] items)
        {
            foreach (var item in items)
            {
                TabDataCollection.Remove(item);
            }
        }

        public IEnumerator<TabData> GetEnumerator()
        {
            return TabDataCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
