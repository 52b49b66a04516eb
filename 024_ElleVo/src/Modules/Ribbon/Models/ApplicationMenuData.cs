using Caliburn.Micro;

namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// The ribbon's application menu (the File menu): the controls it lists, in priority order.
    /// </summary>
    public class ApplicationMenuData : ControlData
    {
        public ApplicationMenuData()
        {
            ControlDataCollection = new BindableCollection<ControlData>();
        }

        public IObservableCollection<ControlData> ControlDataCollection { get; private set; }

        public void Add(params ControlData[] items)
        {
            items.Apply(ControlDataCollection.InsertByPriority);
        }

        public void Remove(params ControlData[] items)
        {
            foreach (var item in items)
            {
                ControlDataCollection.Remove(item);
            }
        }
    }
}
