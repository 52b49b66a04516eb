using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    /// <summary>
    /// Edits the sources that a DataMonitor watches, on copies of its configuration items; the
    /// monitor changes only when SaveChanges runs. New items are named as NamingOption says.
    /// </summary>
    public class EditDataMonitorViewModel : SaveableScreen, IAddRemove
    {
        private readonly DataMonitor model;
        private DataMonitorConfigItem selectedSource;

        public EditDataMonitorViewModel(DataMonitor model, DialogButtons buttons = DialogButtons.None)
            : base(buttons)
        {
            this.model = model;
            DisplayName = "Data Monitor";
            ShowFormat = true;
            NamingOption = NamingOption.DataSourceName;
            NameColumnName = "Name";
            AvailableDataSources = new BindableCollection<DataSource>(DataMonitorConfig.GetAvailableDataSources());
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Add | AddRemoveButtons.Remove, this);
            RevertChanges();
        }

        public bool ShowFormat { get; set; }

        public NamingOption NamingOption { get; set; }

        public string NameColumnName { get; set; }

        /// <summary>
        /// Whether the view shows the name column; true unless the owner hides it.
        /// </summary>
        public bool ShowNameColumn { get; set; } = true;

        /// <summary>
        /// The most sources that may be added; unlimited unless the owner sets it.
        /// </summary>
        public int MaxItems { get; set; } = int.MaxValue;

        /// <summary>
        /// Properties of the observations that are not offered; set before items are added.
        /// </summary>
        public IEnumerable<string> ExcludedPropertyNames { get; set; }

        public BindableCollection<DataSource> AvailableDataSources { get; }

        public BindableCollection<DataMonitorConfigItem> Sources { get; } = new BindableCollection<DataMonitorConfigItem>();

        public DataMonitorConfigItem SelectedSource
        {
            get { return selectedSource; }
            set
            {
                selectedSource = value;
                NotifyOfPropertyChange(() => SelectedSource);
            }
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; }

        /// <summary>
        /// The configuration as edited.
        /// </summary>
        public DataMonitorConfig LocalConfig => new DataMonitorConfig(Sources.Select(s => new DataMonitorConfigItem(s)).ToList());

        public override bool HasChanges()
        {
            return !LocalConfig.Equals(model.GetConfig());
        }

        public override void SaveChanges()
        {
            model.SetConfig(LocalConfig);
        }

        public override void RevertChanges()
        {
            Sources.Clear();
            Sources.AddRange(model.GetConfig().MonitoredSources.Select(s => new DataMonitorConfigItem(s)));
            SelectedSource = Sources.FirstOrDefault();
        }

        /// <summary>
        /// Every item needs a name, and no two may share one (the monitor keys its items by name).
        /// </summary>
        public override bool IsValid()
        {
            return Sources.All(s => !string.IsNullOrEmpty(s.DisplayName) && !s.IsError())
                && Sources.Select(s => s.DisplayName).Distinct().Count() == Sources.Count;
        }

        public bool CanAdd()
        {
            return Sources.Count < MaxItems;
        }

        public void Add()
        {
            var none = DataMonitorConfigItem.None;
            var item = new DataMonitorConfigItem(Guid.NewGuid()) { ExcludedPropertyNames = ExcludedPropertyNames };
            item.DataSource = none.DataSource;
            item.DisplayName = NewName(item);
            Sources.Add(item);
            SelectedSource = item;
        }

        public bool CanRemove()
        {
            return SelectedSource != null;
        }

        public void Remove()
        {
            Sources.Remove(SelectedSource);
            SelectedSource = Sources.FirstOrDefault();
        }

        /// <summary>
        /// The first name of the chosen kind that no item has yet.
        /// </summary>
        private string NewName(DataMonitorConfigItem item)
        {
            var used = new HashSet<string>(Sources.Select(s => s.DisplayName));
            switch (NamingOption)
            {
                case NamingOption.Variable:
                    for (int i = 1; ; i++)
                    {
                        if (!used.Contains("V" + i))
                            return "V" + i;
                    }
                case NamingOption.FullyQualified:
                    return Unique(item.DataSource?.FullName + "." + item.PropertyInfo?.Name, used);
                default:
                    return Unique(item.DataSource?.Name, used);
            }
        }

        private static string Unique(string name, HashSet<string> used)
        {
            var result = name;
            for (int i = 2; used.Contains(result); i++)
                result = name + " " + i;
            return result;
        }
    }
}
