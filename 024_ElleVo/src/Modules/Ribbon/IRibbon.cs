using Caliburn.Micro;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.Modules.Ribbon
{
    /// <summary>
    /// Defines the model that drives the ribbon module.
    /// </summary>
    public interface IRibbon
    {
        /// <summary>
        /// Gets the collection of tabs associated with the ribbon.
        /// </summary>
        IObservableCollection<TabData> Tabs { get; }

        /// <summary>
        /// Gets the collection of contextual tab groups associated with the ribbon.
        /// </summary>
        IObservableCollection<ContextualTabGroupData> ContextualTabs { get; }

        /// <summary>
        /// Typed as object, so the interface does not constrain elements to QatButtonItem; readers
        /// of this collection must handle any element type.
        /// </summary>
        Caliburn.Micro.IObservableCollection<object> QatItems { get; }

        /// <summary>
        /// Kept apart from ApplicationMenuData; the ApplicationMenu2010ItemData overload of Add
        /// fills this list, not that object.
        /// </summary>
        Caliburn.Micro.IObservableCollection<ApplicationMenu2010ItemData> ApplicationMenu2010Items { get; }
        /// <summary>
        /// Typed as object like QatItems, so the interface places no constraint on what tools this
        /// collection holds.
        /// </summary>
        Caliburn.Micro.IObservableCollection<object> RightHandTools { get; }

        /// <summary>
        /// Gets the application menu data associated with the ribbon.
        /// </summary>
        ApplicationMenuData ApplicationMenuData { get; }

        /// <summary>
        /// Populate the Tabs collection with new TabData items.  If a TabData item has an existing
        ///  matching label, it will be updated.
        /// </summary>
        /// <param name="items">An array of TabData to be added to or updated in the collection.</param>
        void Add(params TabData[] items);

        /// <summary>
        /// Populate the ContextualTabs collection with new ContextualTabGroupData items.  If a ContextualTabGroupData
        /// item has an existing matching label, it will be updated.
        /// </summary>
        /// <param name="items">An array of ContextualTabGroupData to be added to or updated in the collection.</param>
        void Add(params ContextualTabGroupData[] items);

        /// <summary>
        /// Populate the QatItems collection with new QatButtonData items.  Will check for duplication by 
        /// comparing ButtonData.Label <b>and</b> the Type name.  Items that already exist will be 
        /// ignored.
        /// </summary>
        /// <param name="item">An array of ButtonData to be added to or updated in the collection.</param>
        void Add(params QatButtonItem[] item);

        /// <summary>
        /// Populate the ApplicationMenu2010Items collection with new ApplicationMenu2010ItemData items.  
        /// Will check for duplication by comparing ButtonData.Label. Items that already exist will be 
        /// ignored.
        /// </summary>
        /// <param name="item">An array of ApplicationMenuItemData to be added to or updated in the collection.</param>
        void Add(params ApplicationMenu2010ItemData[] item);

        /// <summary>
        /// The Add overloads differ only in their params element type, so Add(null) does not
        /// compile because it is ambiguous. A cast selects one overload. A call with no arguments
        /// passes an empty array.
        /// </summary>
        void Add(params ComboBoxData[] items);

        /// <summary>
        /// Remove the specified TabData items from the Tab's collection.  This will look for matching
        /// labels.
        /// </summary>
        /// <param name="items">An array of TabData to remove from the collection.</param>
        void Remove(params TabData[] items);

        /// <summary>
        /// Remove the specified ContextualTabGroupData items from the ContextualTabs collection.
        /// </summary>
        /// <param name="items">An array of ContextualTabGroupData to remove from the collection.</param>
        void Remove(params ContextualTabGroupData[] items);

        /// <summary>
        /// Gets the requested TabData from the collection, or creates one if it does not exist.
        /// Created tab will be initialized with the provided tabLabel and a few other sensible
        /// default values.
        /// </summary>
        /// <param name="tabLabel">String label of the requested tab.</param>
        /// <param name="tabPriority">Optional priority to assign the tab.</param>
        TabData FindOrCreateTab(string tabLabel, int tabPriority = 0);
        /// <summary>
        /// Unlike FindOrCreateTab it has no create step, which is why it takes no priority
        /// argument.
        /// </summary>
        TabData FindTab(string tabLabel);

        /// <summary>
        /// Gets the requested GroupData item, or creates one if it does not exist.  The
        /// Groups are grouped within Tabs, so both labels are required.
        /// </summary>
        /// <param name="tabLabel">The label of the tab where the group should be.</param>
        /// <param name="groupLabel">The label of the group to find or create.</param>
        /// <param name="groupPriority">The optional priority to assign to a tab that will be created.</param>
        GroupData FindOrCreateGroup(string tabLabel, string groupLabel, int groupPriority = 0);

        /// <summary>
        /// Removes the specified group from the specified tab, if the group is not referenced
        /// by other modules.
        /// </summary>
        void RemoveGroup(string tabLabel, GroupData groupData);
    }
}
