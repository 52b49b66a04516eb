/*
 * Holds the ribbon's bindable model as the IRibbon implementation: tabs, contextual tab groups,
 * Qat items, application menu data, a list of ApplicationMenu2010 items and right-hand tools. The
 * constructor creates every collection and then seeds three tabs from localized strings with
 * priorities 1 to 3. Tabs are looked up by Header and groups by Label, and the FindOrCreate
 * methods add whatever is missing. Callers can therefore name a tab or group without knowing
 * whether it exists yet.
 */
using System.Linq;
using Caliburn.Micro;
using ElleVo.Framework;
using LocalizedResources = ElleVo.Framework.LocalizedResources;

namespace ElleVo.Modules.Ribbon.Models
{
    public class RibbonData : IRibbon
    {
        private BindableCollection<TabData> tabCollection;
        private BindableCollection<ContextualTabGroupData> contextualTabCollection;
        private BindableCollection<object> qatItems;
        private BindableCollection<ApplicationMenu2010ItemData> applicationMenu2010Items;
        private BindableCollection<object> rightHandToolsCollection;

        public RibbonData()
        {
            tabCollection = new BindableCollection<TabData>();
            contextualTabCollection = new BindableCollection<ContextualTabGroupData>();
            qatItems = new BindableCollection<object>();
            ApplicationMenuData = new ApplicationMenuData();
            applicationMenu2010Items = new BindableCollection<ApplicationMenu2010ItemData>();
            rightHandToolsCollection = new BindableCollection<object>();

            // This must run after tabCollection is created, because FindOrCreateTab searches it
            // and inserts into it.
            FindOrCreateTab(LocalizedResources.Strings.Home, 1);
            FindOrCreateTab(LocalizedResources.Strings.View, 2);
            FindOrCreateTab(LocalizedResources.Strings.Setup, 3);
        }

        public ApplicationMenuData ApplicationMenuData { get; private set; }
        public IObservableCollection<TabData> Tabs
        {
            get { return tabCollection; }
        }

        public IObservableCollection<ContextualTabGroupData> ContextualTabs
        {
            get { return contextualTabCollection; }
        }

        public IObservableCollection<object> QatItems
        {
            get { return qatItems; }
        }

        public IObservableCollection<ApplicationMenu2010ItemData> ApplicationMenu2010Items
        {
            get { return applicationMenu2010Items; }
        }

        public IObservableCollection<object> RightHandTools
        {
            get { return rightHandToolsCollection; }
        }

        public void Add(params TabData[] items)
        {
            // Plain Add appends, so tabs added here are not placed by their Priority the way
            // FindOrCreateTab places new tabs.
            items.Apply(tabCollection.Add);
        }

        public void Add(params ContextualTabGroupData[] items)
        {
            items.Apply(contextualTabCollection.Add);
        }

        public void Add(params QatButtonItem[] items)
        {
            items.Apply(qatItems.Add);
        }

        /// <summary>
        /// ComboBoxData items go to the right-hand tools list, not to a tab.
        /// </summary>
        public void Add(params ComboBoxData[] items)
        {
            items.Apply(rightHandToolsCollection.Add);
        }

        public void Add(params ApplicationMenu2010ItemData[] items)
        {
            items.Apply(applicationMenu2010Items.Add);
        }

        public void Remove(params TabData[] items)
        {
            tabCollection.RemoveRange(items);
        }

        public void Remove(params ContextualTabGroupData[] items)
        {
            contextualTabCollection.RemoveRange(items);
        }

        public TabData FindOrCreateTab(string tabLabel, int tabPriority = 0)
        {
            // The match is on the exact Header string, and the first match wins if two tabs share
            // a header.
            var tab = tabCollection.FirstOrDefault(t => t.Header == tabLabel);

            if (tab == null)
            {
                // The priority is used only when the tab is created, and an existing tab keeps its
                // own. For example, FindOrCreateTab with the Home label and priority 5, called
                // after construction, returns the seeded Home tab with priority 1.
                tab = new TabData(tabLabel) { Priority = tabPriority };
                tabCollection.InsertByPriority(tab);
            }

            return tab;
        }

        public TabData FindTab(string tabLabel)
        {
            // Unlike FindOrCreateTab, this returns null when no tab has that header.
            var tab = Tabs.FirstOrDefault(c => c.Header == tabLabel);

            return tab;
        }

        public GroupData FindOrCreateGroup(string tabLabel, string groupLabel, int groupPriority = 0)
        {
            // The default priority 0 is passed, so a tab created through this path gets priority
            // 0.
            var tab = FindOrCreateTab(tabLabel);

            var group = tab.GroupDataCollection.FirstOrDefault(g => g.Label == groupLabel);

            if (group == null)
            {
                // Id and ToolTipTitle are built from the labels. For example, tab Home and group
                // Edit give Id Home_Edit and title Home Edit. Every new group also gets the black
                // List icon.
                group = new GroupData(groupLabel)
                {
                    Priority = groupPriority,
                    Id = tabLabel + "_" + groupLabel,
                    ToolTipTitle = tabLabel + " " + groupLabel,
                    SmallImageSource =
                        ElleVo.ResourceLibrary.fa.ImageAwesome.CreateImageSource(
                            ElleVo.ResourceLibrary.fa.FontAwesomeIcon.List,
                            System.Windows.Media.Brushes.Black,
                            16)
                };
                tab.Add(group);
            }
            return group;
        }

        public void RemoveGroup(string tabLabel, GroupData groupData)
        {
            // The null-conditional call makes this do nothing when no tab has that header.
            FindTab(tabLabel)?.Remove(groupData);
        }
    }
}
