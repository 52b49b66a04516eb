/*
 * A Caliburn screen that builds an Infragistics XamRibbon from an IRibbon data model and keeps it
 * in step with that model. When the view loads, tabs, contextual groups, Quick Access Toolbar
 * items, both application menus and right-hand combo tools are copied in, and only afterwards are
 * the collection handlers attached. After that, added items are mirrored, while only right-hand
 * tools also follow removals and resets. When the screen closes, the minimized state, toolbar
 * location and Quick Access Toolbar contents are written to isolated storage. LoadState reads them
 * back, searching the built ribbon tabs for each saved id, and waits for the view if it is called
 * early.
 */
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Ribbon;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Controls;

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
	/// <summary>
	/// Used to lay out the Infragistics Xam Ribbon control.
	/// </summary>
	public class XamRibbonViewModel : Screen
	{
		#region Private Members

		/// <summary>
		/// This is the framework element that gets bound
		/// to during OnViewLAoded.
		/// </summary>
		private XamRibbon xamRibbon;

		#endregion

		#region Protected Fields

		/// <summary>
		/// Underlying type of ribbon which is being laid out.
		/// </summary>
		private IRibbon ribbonData;

		/// <summary>
		/// The tab control found inside the ribbon template; right-hand tools are hosted in its
		/// PostTabItemContent, and every right-hand tool method returns early while it is null.
		/// </summary>
		private XamTabControl _xtc;
		/// <summary>
		/// Created lazily when the first combo arrives and set to null again on reset.
		/// </summary>
		private StackPanel _rightHandToolPanel;

		/// <summary>
		/// The view has been loaded.
		/// This flag is used when pre-loading modules.
		/// In this case, the state may get loaded before the ribbon is created.
		/// </summary>
		private bool shouldLoadState;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="XamRibbonViewModel"/> class.
		/// </summary>
		/// <param name="ribbonData">The ribbon data which is to be composed.</param>
		public XamRibbonViewModel(IRibbon ribbonData)
		{
			// The data is required, because every handler and build step reads it without checking
			// for null.
			if (ribbonData == null)
				throw new ArgumentNullException();

			this.ribbonData = ribbonData;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The current ribbon data.
		/// </summary>
		private IRibbon RibbonData
		{
			get { return ribbonData; }
		}

		#endregion

		#region Protected Methods
		/// <summary>
		/// Removes the event handlers on the ribbon data collections.
		/// </summary>
		private void RemoveEventHandlers()
		{
			ribbonData.Tabs.CollectionChanged -= OnTabsCollectionChanged;
			ribbonData.ContextualTabs.CollectionChanged -= OnContextualTabsCollectionChanged;
			ribbonData.QatItems.CollectionChanged -= OnQatCollectionChanged;
			ribbonData.ApplicationMenu2010Items.CollectionChanged -= OnApplicationMenu2010CollectionChanged;
			ribbonData.RightHandTools.CollectionChanged -= OnRightHandToolsCollectionChanged;
		}

		/// <summary>
		/// Adds the event handlers to the ribbon data collections.
		/// </summary>
		private void AddEventHandlers()
		{
			ribbonData.Tabs.CollectionChanged += OnTabsCollectionChanged;
			ribbonData.ContextualTabs.CollectionChanged += OnContextualTabsCollectionChanged;
			ribbonData.QatItems.CollectionChanged += OnQatCollectionChanged;
			ribbonData.ApplicationMenu2010Items.CollectionChanged += OnApplicationMenu2010CollectionChanged;
			ribbonData.RightHandTools.CollectionChanged += OnRightHandToolsCollectionChanged;
		}

		/// <summary>
		/// Called when [tabs collection changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		void OnTabsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only Add is mirrored onto the ribbon; removals, replaces, moves and resets of tabs
			// leave the ribbon unchanged.
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddRibbonTabs(e.NewItems.Cast<TabData>());
					break;
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Reset:
					break;
			}
		}

		/// <summary>
		/// Called when [contextual tabs collection changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void OnContextualTabsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddContextualTabGroups(e.NewItems.Cast<ContextualTabGroupData>());
					break;
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Reset:
					break;
			}
		}

		/// <summary>
		/// Called when [qat collection changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void OnQatCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddQatItems(e.NewItems.Cast<Object>());
					break;
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Reset:
					break;
			}
		}

		/// <summary>
		/// Called when [application menu2010 collection changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void OnApplicationMenu2010CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					AddApplicationMenu2010Items(e.NewItems.Cast<ApplicationMenu2010ItemData>());
					break;
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Reset:
					break;
			}
		}

		/// <summary>
		/// Called when [right hand tools collection changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void OnRightHandToolsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Right-hand tools are the only collection that follows Remove and Reset as well as
			// Add.
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// NewStartingIndex gives the place of the first new item, so the panel is
					// inserted into at the same position.
					AddRightHandTools(e.NewItems.Cast<Object>(), e.NewStartingIndex);
					break;
				case NotifyCollectionChangedAction.Remove:
					RemoveRightHandTools(e.OldItems);
					break;
				case NotifyCollectionChangedAction.Reset:
					ClearRightHandTools();
					break;
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
					break;
			}
		}


		/// <summary>
		/// Adds a ribbon tab for each of the given tab data items.
		/// </summary>
		/// <param name="items">The tab data to be added.</param>
		private void AddRibbonTabs(IEnumerable<TabData> items)
		{
			// Each tab data item is wrapped in a RibbonTabItemEx and only its RibbonTabItem is
			// added to the ribbon.
			items.Apply(i => xamRibbon.Tabs.Add(new RibbonTabItemEx(i).RibbonTabItem));
		}

		private void AddContextualTabGroups(IEnumerable<ContextualTabGroupData> items)
		{
			items.Apply(i => xamRibbon.ContextualTabGroups.Add(new ContextualTabGroupEx(i)));
		}

		private void AddQatItems(IEnumerable<Object> items)
		{
			foreach (var i in items)
			{
				// Only string items become placeholder tools; any other item type is skipped.
				if (i is string)
				{
					xamRibbon.QuickAccessToolbar.Items.Add(new QatPlaceholderTool(i as string));
				}
			}
		}

		private void AddApplicationMenu2010Items(IEnumerable<ApplicationMenu2010ItemData> items)
		{
			foreach (ApplicationMenu2010ItemData i in items)
			{
				// Separator data becomes a plain separator; any other item is wrapped so the
				// wrapper can read its data.
				if (i is ApplicationMenu2010SeparatorData)
				{
					xamRibbon.ApplicationMenu2010.Items.Add(new ApplicationMenu2010Separator());
				}
				else
				{
					xamRibbon.ApplicationMenu2010.Items.Add(
						new ApplicationMenu2010ItemEx
						{
							ApplicationMenu2010ItemData = i
						});
				}
			}
		}

		/// <summary>
		/// Sets the ribbon's application menu from the given data.
		/// </summary>
		/// <param name="applicationMenuData">The application menu data.</param>
		private void AddApplicationMenu(ApplicationMenuData applicationMenuData)
		{
			// With no application menu data, the empty menu created in OnViewLoaded is left in
			// place.
			if (applicationMenuData == null)
				return;

			xamRibbon.ApplicationMenu = new ApplicationMenuEx(applicationMenuData).ApplicationMenu;
		}

		private void AddRightHandTools(IEnumerable<Object> rightHandTools, int startIndex)
		{
			if (_xtc == null)
				return;

			try
			{
				// Each inserted combo moves the index on by one, so a batch added at position 2
				// fills positions 2, 3, 4 in order.
				int index = startIndex;

				foreach (Object o in rightHandTools)
				{
					// Only ComboBoxData is shown; other objects are skipped and do not move the
					// index on.
					if (o is ComboBoxData)
					{
						ComboBoxData combo = o as ComboBoxData;
						ComboEditorToolEx editorWrapper = new ComboEditorToolEx(combo);

						// The panel is made and attached on first use, so the tab area gets no
						// empty panel when there are no combo tools.
						if (_rightHandToolPanel == null)
						{
							_rightHandToolPanel = new StackPanel	{ Orientation = Orientation.Horizontal };
							_xtc.PostTabItemContent = _rightHandToolPanel;
						}

						_rightHandToolPanel.Children.Insert(index, editorWrapper.ComboEditorTool);
						index++;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void RemoveRightHandTools(System.Collections.IList rightHandTools)
		{
			if (_xtc == null)
				return;

			// Matches are collected first and removed after the scan, because removing from
			// Children while enumerating it would fail.
			List<UIElement> removeElements = new List<UIElement>();

			foreach (Object o in rightHandTools)
			{
				if (o is ComboBoxData)
				{
					ComboBoxData combo = o as ComboBoxData;

					foreach (Object o2 in _rightHandToolPanel.Children)
					{
						if (o2 is ComboEditorTool)
						{
							ComboEditorTool comboEdit = o2 as ComboEditorTool;

							// The combo tool is matched by its Tag being the same data object, and
							// its SelectedItemChanged handler is detached before removal.
							if (comboEdit.Tag == combo as Object)
							{
								removeElements.Add(comboEdit as UIElement);
								comboEdit.SelectedItemChanged -= combo.OnSelectedItemChanged;
								break;
							}
						}
					}
				}
			}

			foreach (UIElement e in removeElements)
			{
				_rightHandToolPanel.Children.Remove(e);
			}
		}

		private void ClearRightHandTools()
		{
			// A reset detaches the panel from the tab control and drops it, so the next Add builds
			// a new one.
			_xtc.PostTabItemContent = null;

			if (_rightHandToolPanel != null)
			{
				_rightHandToolPanel.Children.Clear();
				_rightHandToolPanel = null;
			}
		}
		#endregion

		protected override void OnViewLoaded(object view)
		{
			// The view is expected to be the XamRibbon itself; any exception from here on is
			// caught and discarded.
			xamRibbon = view as XamRibbon;
			try
			{
				_xtc = Infragistics.Windows.Utilities.GetDescendantFromType(xamRibbon, typeof(XamTabControl), true) as XamTabControl;
				// Both application menus start empty with the File caption and are then filled
				// from the data.
				xamRibbon.ApplicationMenu2010 = new ApplicationMenu2010 { Caption = LocalizedResources.Strings.File };
				xamRibbon.ApplicationMenu = new ApplicationMenu { Caption = LocalizedResources.Strings.File };

				// The current contents are copied before the handlers are attached, so no item is
				// added twice.
				AddRibbonTabs(ribbonData.Tabs);
				AddContextualTabGroups(ribbonData.ContextualTabs);
				AddQatItems(ribbonData.QatItems);
				AddApplicationMenu2010Items(ribbonData.ApplicationMenu2010Items.Cast<ApplicationMenu2010ItemData>());
				AddApplicationMenu(ribbonData.ApplicationMenuData);
				// Existing right-hand tools start at position 0.
				AddRightHandTools(ribbonData.RightHandTools, 0);

				AddEventHandlers();

				base.OnViewLoaded(view);
				// A LoadState call made before the view existed is carried out now, after the tabs
				// it searches have been built.
				if (shouldLoadState)
				{
					LoadState();
				}
			}
			catch
			{
			}
		}

		protected override void OnViewReady(object view)
		{
			base.OnViewReady(view);
		}

		protected override void OnDeactivate(bool close)
		{
			// State is saved and handlers removed only on close; a plain deactivation keeps both.
			if (close)
			{
				RemoveEventHandlers();
				SaveState();
			}

			base.OnDeactivate(close);
		}

		public void LoadState()
		{
			// Without a ribbon there is nothing to restore into, so the request is remembered for
			// OnViewLoaded.
			if (xamRibbon == null)
			{
				shouldLoadState = true;
				return;
			}

			try
			{
                IsolatedStorageFile store = IsolatedStorageFile.GetStore(
					IsolatedStorageScope.User | IsolatedStorageScope.Assembly | IsolatedStorageScope.Domain, null, null);

				// OpenOrCreate means a first run finds an empty file, and the loop body never
				// runs.
				using (var stream = new StreamReader(new IsolatedStorageFileStream("RibbonState.txt", FileMode.OpenOrCreate, store)))
				{
					// Each pass reads two lines: a settings line "IsMinimized|Location", then a
					// line of Quick Access Toolbar entries.
					while (!stream.EndOfStream)
					{
						var line = stream.ReadLine();

						if (!string.IsNullOrEmpty(line))
						{
							var tokens = line.Split(new[] { '|' });
							if (tokens != null)
							{
								// A settings line without exactly two fields throws, which the
								// outer catch traces and which ends the whole restore.
								if (tokens.Length != 2)
								{
									throw new ApplicationException("Malformed product string.");
								}

								// The first field goes through Convert.ToBoolean and the second
								// must be a QuickAccessToolbarLocation name, as written by
								// SaveState.
								xamRibbon.IsMinimized = Convert.ToBoolean(tokens[0]);
								xamRibbon.QuickAccessToolbarLocation = (QuickAccessToolbarLocation)Enum.Parse(typeof(QuickAccessToolbarLocation), tokens[1]);
							}
						}

						var item = stream.ReadLine();
						if (!string.IsNullOrEmpty(item))
						{
							var tokens = item.Split(new[] { '|' });
							if (tokens != null)
							{
								try
								{
									// A failure while restoring the toolbar is traced separately
									// and does not undo the settings already applied.
									getItemForQAT(tokens);
								}
								catch (Exception e)
								{
									System.Diagnostics.Trace.WriteLine("Failed to restore QAT state " + e.Message);
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("Failed to restore ribbon state " + e.Message);
			}
		}

		private void SaveState()
		{
			if (xamRibbon == null)
				return;

            IsolatedStorageFile store = IsolatedStorageFile.GetStore(
					IsolatedStorageScope.User | IsolatedStorageScope.Assembly | IsolatedStorageScope.Domain, null, null);

			// FileMode.Create replaces any earlier file, so only the latest state is kept.
			using (var stream = new StreamWriter(new IsolatedStorageFileStream("RibbonState.txt", FileMode.Create, store)))
			{
				stream.WriteLine(string.Format("{0}|{1}", xamRibbon.IsMinimized, xamRibbon.QuickAccessToolbarLocation));
				// This line holds the toolbar entries from getItemFromQAT, and is empty when the
				// toolbar is empty.
				stream.WriteLine(string.Format("{0}", getItemFromQAT()));
			}
		}

		private string getItemFromQAT()
		{
			var result = string.Empty;

			// Every item is cast to QatPlaceholderTool; a tool gets suffix 1 and a ribbon group
			// gets suffix 0.
			foreach (QatPlaceholderTool item in xamRibbon.QuickAccessToolbar.Items)
			{
				switch (item.TargetType)
				{
					case QatPlaceholderToolType.Tool:
						result += string.Format("{0}:{1}|", item.TargetId, "1");
						break;
					case QatPlaceholderToolType.RibbonGroup:
						result += string.Format("{0}:{1}|", item.TargetId, "0");
						break;
				}
			}

			// The trailing bar is dropped, so a tool "Save" then a group "G1" give "Save:1|G1:0".
			if (result.Length > 0)
			{
				result = result.Substring(0, result.Length - 1);
			}

			return result;
		}

		private void getItemForQAT(string[] tokens)
		{
			// Each entry is split on the colon: "G1:0" restores a group and "Save:1" restores a
			// tool; any other suffix is ignored.
			foreach (string token in tokens)
			{
				var items = token.Split(new[] { ':' });
				if (items[1].Equals("0"))
				{
					restoreQATGroups(items[0]);
				}
				else if (items[1].Equals("1"))
				{
					restoreQATTools(items[0]);
				}
			}
		}

		private void restoreQATGroups(string token)
		{
			// Every tab is searched; break leaves only the inner loop, and the existence check
			// stops a group being added twice.
			foreach (RibbonTabItem r in xamRibbon.Tabs)
			{
				foreach (RibbonGroup item in r.RibbonGroups)
				{
					if (item.Id.Equals(token))
					{
						if (isExistInQAT(token))
							break;

						QatPlaceholderTool tool = new QatPlaceholderTool(item.Id, QatPlaceholderToolType.RibbonGroup);
						xamRibbon.QuickAccessToolbar.Items.Add(tool);
						break;
					}
				}
			}
		}

		private void restoreQATTools(string token)
		{
			foreach (RibbonTabItem tabItem in xamRibbon.Tabs)
			{
				foreach (Object o in tabItem.RibbonGroups)
				{
					Infragistics.Windows.Ribbon.RibbonGroup group = o as Infragistics.Windows.Ribbon.RibbonGroup;

					// Items of each group are scanned from last to first, and the first matching
					// id ends the whole search.
					for (int i = group.Items.Count - 1; i >= 0; i--)
					{
						var item = group.Items[i];

						ItemsControl itemsControl = item as ItemsControl;

						if(itemsControl != null)
						{
							// A nested items control is searched only through its own items and is
							// then skipped, not checked as a tool itself.
							if (itemsControl.Items.Cast<object>().Any(item1 => FindTool(token, item1)))
							{
								return;
							}
							continue;
						}

						if (FindTool(token, item))
						{
							return;
						}
					}
				}
			}
		}

		private bool FindTool(string token, object ribTool)
		{
			// A container can yield several ids, for example "A|B" for a wrap panel holding tools
			// A and B.
			string[] ids = getToolId(ribTool).Split(new[] { '|' });
			foreach (string id in ids)
			{
				if (id.Equals(token))
				{
					// A match returns true even when the id is already on the toolbar, so the
					// search stops without adding a duplicate.
					if (isExistInQAT(id))
						return true;

					QatPlaceholderTool tool = new QatPlaceholderTool(id, QatPlaceholderToolType.Tool);
					xamRibbon.QuickAccessToolbar.Items.Add(tool);
					return true;
				}
			}

			return false;
		}

		private string getToolId(object pTool)
		{
			var result = string.Empty;

			// Each tool type test is separate, so one tool appends an id once for every listed
			// type it matches.
			if (pTool is IRibbonTool)
			{
				if (pTool is ButtonTool)
				{
					ButtonTool button = pTool as ButtonTool;
					result += button.Id + "|";
				}
				if (pTool is ToggleButtonTool)
				{
					ToggleButtonTool toggle = pTool as ToggleButtonTool;
					result += toggle.Id + "|";
				}
				if (pTool is RadioButtonTool)
				{
					RadioButtonTool radio = pTool as RadioButtonTool;
					result += radio.Id + "|";
				}
				if (pTool is CheckBoxTool)
				{
					CheckBoxTool checkbox = pTool as CheckBoxTool;
					result += checkbox.Id + "|";
				}
				if (pTool is TextEditorTool)
				{
					TextEditorTool text = pTool as TextEditorTool;
					result += text.Id + "|";
				}
				if (pTool is MaskedEditorTool)
				{
					MaskedEditorTool mask = pTool as MaskedEditorTool;
					result += mask.Id + "|";
				}
				if (pTool is ComboEditorTool)
				{
					ComboEditorTool combo = pTool as ComboEditorTool;
					result += combo.Id + "|";
				}
				if (pTool is MenuTool)
				{
					MenuTool menu = pTool as MenuTool;
					result += menu.Id + "|";
				}
			}
			else if (pTool is ToolHorizontalWrapPanel)
			{
				// Child ids are gathered recursively and empty results are skipped, so the panels
				// and button groups nested in a group are all searched.
				foreach (UIElement e in (pTool as ToolHorizontalWrapPanel).Children)
				{
					string temp = getToolId(e);
					if (!temp.Equals(""))
						result += temp + "|";
				}
			}
			else if (pTool is ToolVerticalWrapPanel)
			{
				foreach (UIElement e in (pTool as ToolVerticalWrapPanel).Children)
				{
					string temp = getToolId(e);
					if (!temp.Equals(""))
						result += temp + "|";
				}
			}
			else if (pTool is ButtonGroup)
			{
				foreach (UIElement e in (pTool as ButtonGroup).Children)
				{
					string temp = getToolId(e);
					if (!temp.Equals(""))
						result += temp + "|";
				}
			}

			// The trailing bar is trimmed; a tool that matches none of the listed types gives an
			// empty string.
			if (result.Length > 0)
			{
				result = result.Substring(0, result.Length - 1);
			}

			return result;
		}

		private bool isExistInQAT(string item)
		{
			// Ids are compared by exact, case-sensitive string equality with each placeholder's
			// TargetId.
			foreach (QatPlaceholderTool tool in xamRibbon.QuickAccessToolbar.Items)
			{
				if (tool.TargetId.Equals(item))
				{
					return true;
				}
			}

			return false;
		}
	}
}
