using Caliburn.Micro;
using System.Collections;
using System.Collections.Generic;

namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// Menu node whose children may be plain items or nested MenuData. EnsureMenuPath looks up the
    /// nested menus by Label.
    /// </summary>
    public class MenuData : ControlData, IEnumerable<ControlData>
    {
        public MenuData(string header)
            : base(header)
        {
            ControlDataCollection = new BindableCollection<ControlData>();
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public IObservableCollection<ControlData> ControlDataCollection { get; private set; }

        /// <summary>
        /// Adds the items to the <see cref="ControlDataCollection"/> collection, using the <see cref="IHavePriority"/> interface
        /// to decide where in the tool collection to insert them. This enables plugins to splice their own entries
        /// into the main application menu.
        /// </summary>
        /// <param name="items">The items.</param>
        public void Add(params ControlData[] items)
        {
            // Items are inserted one at a time in array order, each placed by its own priority.
            items.Apply(ControlDataCollection.InsertByPriority);
        }

        /// <summary>
        /// Items not present are skipped without error.
        /// </summary>
        public void Remove(params ControlData[] items)
        {
            foreach (var item in items)
            {
                ControlDataCollection.Remove(item);
            }
        }

        public IEnumerator<ControlData> GetEnumerator()
        {
            return ControlDataCollection.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both yield the same order.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
