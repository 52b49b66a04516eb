/*
 * Backs a bottom-docked panel that shows a list of text display items, with shared header, label
 * and value styling and a background color. The whole layout round-trips through XML with
 * ToXElement and FromXElement, and the styling alone through StyleToXElement and
 * StyleFromXElement. These two pairs serve the startup load, the file and clipboard import and
 * export commands, and closing, and every import ends with SaveConfig to ConfigFilePath. Once the
 * view loads, a one-second timer evaluates each TextDisplayProperty item and then renders them on
 * the application dispatcher. Any change to a config or to the items sets HasChanged, which
 * TryClose uses to ask for a layout save or to write back into a linked layout.
 */
namespace ElleVo.BigTextView.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Composition;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Threading;
	using System.Xml.Linq;

	using Caliburn.Micro;

	using ElleVo.BigTextView.Models;
	using ElleVo.Common;
	using ElleVo.Common.Collections;
	using ElleVo.Common.Commands;
	using ElleVo.Common.Extensions;
	using ElleVo.Common.Helpers;
	using ElleVo.Common.Time;
	using ElleVo.Framework;
	using ElleVo.Framework.Results;
	using ElleVo.Framework.Services;

	using MessageBox = ElleVo.Framework.MessageBox;
	using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
	using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
	using MessageBoxResult = ElleVo.Framework.MessageBoxResult;

	/// <summary>
	/// NonShared means MEF creates a new instance for each import, so each panel keeps its own
	/// items, configs and timer.
	/// </summary>
	[Export(typeof(TextDisplayViewModel))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class TextDisplayViewModel : BackgroundPeriodicTool, IHaveConfigurableBackgroundColor
	{
		/// <summary>
		/// Used as both the initial delay and the period passed to Start, in milliseconds.
		/// </summary>
		private const int UpdateIntervalMs = 1000;

		/// <summary>
		/// The three configs are assigned once in the constructor, and each one's PropertyChanged
		/// is wired to OnSomethingChanged so any style edit sets HasChanged.
		/// </summary>
		private readonly TextConfig headerConfig;
		private readonly TextConfig labelConfig;
		private readonly ValueTextConfig valueConfig;
		private Color backgroundColor;
		/// <summary>
		/// Cache for BackgroundBrush, rebuilt lazily whenever its color no longer matches
		/// backgroundColor.
		/// </summary>
		private SolidColorBrush backgroundBrush;
		/// <summary>
		/// Reentrancy flag for UpdateData: 1 while a tick runs and 0 otherwise, swapped atomically
		/// with Interlocked.
		/// </summary>
		private int inTimerCallback;

		#region Constructor

		public TextDisplayViewModel()
		{
			// In the designer this returns before anything is assigned, so the configs and Items
			// stay null there.
			if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				return;
			}

			this.DisplayName = "Text";

			this.headerConfig = new TextConfig
								{
									Foreground = new SolidColorBrush(Colors.GreenYellow),
									TextAlignment = TextAlignment.Center,
									FontSize = 24,
									FontWeight = FontWeights.Bold,
								};
			this.headerConfig.PropertyChanged += this.OnSomethingChanged;

			this.labelConfig = new TextConfig
								{
									Foreground = new SolidColorBrush(Colors.GreenYellow),
									TextAlignment = TextAlignment.Left,
									FontSize = 14,
									FontWeight = FontWeights.DemiBold,
								};
			this.labelConfig.PropertyChanged += this.OnSomethingChanged;

			this.valueConfig = new ValueTextConfig
								{
									TextAlignment = TextAlignment.Right,
									FontSize = 14,
									FontWeight = FontWeights.Normal,
								};
			this.valueConfig.PropertyChanged += this.OnSomethingChanged;

			// Set through the property so change notifications are raised; the brush itself is
			// only built on first read.
			this.BackgroundColor = Colors.Transparent;

			this.Items = new NotifyOnItemChangedObservableCollection<TextDisplayItem>();
			// Adding, removing or changing items also sets HasChanged through the same handler.
			this.Items.SomethingChanged += this.OnSomethingChanged;

			// An empty Guid means no persistent layout is linked, so TryClose asks the user
			// instead of writing back.
			this.PersistentTextLayoutId = Guid.Empty;
		}

		#endregion Constructor

		#region Config IO

		/// <summary>
		/// A null path falls back to ConfigFilePath. Save failures are only traced, so Configure
		/// and the import commands carry on as if saving worked.
		/// </summary>
		public void SaveConfig(string filePath = null)
		{
			if (filePath == null)
			{
				filePath = this.ConfigFilePath;
			}
			try
			{
				XDocumentHelper.SaveDocument(filePath, new XComment("Text Display"), this.ToXElement("Config"));
			}
			catch (Exception e)
			{
				Trace.WriteLine($"Failed to save text display config file: {e.Message}");
			}
		}

		/// <summary>
		/// Passes FromXElement as the callback that receives the "Config" root; a missing or bad
		/// file is only traced.
		/// </summary>
		private void LoadConfig(string filePath = null)
		{
			if (filePath == null)
			{
				filePath = this.ConfigFilePath;
			}
			try
			{
				XDocumentHelper.LoadDocument(filePath, "Config", this.FromXElement);
			}
			catch (Exception e)
			{
				Trace.WriteLine($"Failed to load text display config file: {e.Message}");
			}
		}

		/// <summary>
		/// Accepts a full "Config" file or a "StyleConfig" file, because both hold the style
		/// children at the top level. DisplayName and Items are ignored, and if neither root is
		/// found nothing changes.
		/// </summary>
		private void LoadStyle(string filePath)
		{
			if (filePath == null)
			{
				filePath = this.ConfigFilePath;
			}
			try
			{
				XElement element = XDocumentHelper.LoadDocument(filePath, "Config");
				if (element == null)
				{
					element = XDocumentHelper.LoadDocument(filePath, "StyleConfig");
				}

				if (element == null)
				{
					return;
				}
				this.StyleFromXElement(element);
			}
			catch (Exception e)
			{
				Trace.WriteLine($"Failed to load text display config file: {e.Message}");
			}
		}

		/// <summary>
		/// Has no try block, so failures propagate to the catch in ExportStyleFile.
		/// </summary>
		private void SaveStyle(string filePath)
		{
			XDocumentHelper.SaveDocument(filePath, new XComment("Text Style"), this.StyleToXElement("StyleConfig"));
		}

		/// <summary>
		/// Each item is written on its own, so an item that throws is left out and the rest are
		/// still saved.
		/// </summary>
		public XElement ToXElement(XName name)
		{
			XElement element = new XElement(name);
			element.Add(new XElement("DisplayName", this.DisplayName));
			element.Add(this.HeaderConfig.ToXElement("HeaderConfig"));
			element.Add(this.LabelConfig.ToXElement("LabelConfig"));
			element.Add(this.ValueConfig.ToXElement("ValueConfig"));
			element.Add(new XElement("BackgroundColor", this.BackgroundColor.ToColorString()));

			XElement itemConfigs = new XElement("Items");
			foreach (TextDisplayItem item in this.Items)
			{
				try
				{
					itemConfigs.Add(item.ToXElement("Item"));
				}
				catch { }
			}

			element.Add(itemConfigs);
			return element;
		}

		/// <summary>
		/// Same style children as ToXElement, without DisplayName or Items; StyleFromXElement and
		/// LoadStyle read this shape.
		/// </summary>
		public XElement StyleToXElement(XName name)
		{
			XElement element = new XElement(name);
			element.Add(this.HeaderConfig.ToXElement("HeaderConfig"));
			element.Add(this.LabelConfig.ToXElement("LabelConfig"));
			element.Add(this.ValueConfig.ToXElement("ValueConfig"));
			element.Add(new XElement("BackgroundColor", this.BackgroundColor.ToColorString()));

			return element;
		}

		/// <summary>
		/// The root element's name is not checked, so a full layout element also applies its
		/// styling here.
		/// </summary>
		public void StyleFromXElement(XElement element)
		{
			if (element == null)
			{
				return;
			}

			this.HeaderConfig.FromXElement(element.Element("HeaderConfig"));
			this.LabelConfig.FromXElement(element.Element("LabelConfig"));
			this.ValueConfig.FromXElement(element.Element("ValueConfig"));

			XElement backgroundColorConfig = element.Element("BackgroundColor");
			// When BackgroundColor is absent the current color is kept; the current color is also
			// passed to FromColorString as its fallback.
			if (backgroundColorConfig != null)
			{
				this.BackgroundColor = backgroundColorConfig.FromColorString(this.BackgroundColor);
			}
		}

		/// <summary>
		/// Items are appended, not replaced, so the imports offer to clear Items first. A missing
		/// DisplayName falls back to "Text".
		/// </summary>
		public void FromXElement(XElement element)
		{
			if (element == null)
			{
				return;
			}

			this.DisplayName = (string)element.Element("DisplayName") ?? "Text";

			this.HeaderConfig.FromXElement(element.Element("HeaderConfig"));
			this.LabelConfig.FromXElement(element.Element("LabelConfig"));
			this.ValueConfig.FromXElement(element.Element("ValueConfig"));

			XElement backgroundColorConfig = element.Element("BackgroundColor");
			if (backgroundColorConfig != null)
			{
				this.BackgroundColor = backgroundColorConfig.FromColorString(this.BackgroundColor);
			}

			XElement itemConfigs = element.Element("Items");
			if (itemConfigs != null)
			{
				// Built once per load from every item the service knows, keyed by Id, so the
				// factory can resolve item references.
				ILookup<Guid, TextItem> textItems = IoC.Get<ITextItemService>().AllItems.ToLookup(i => i.Id);

				foreach (XElement textDisplayItemConfig in itemConfigs.Elements("Item"))
				{
					try
					{
						// A null result is skipped, and an exception skips only that item so the
						// rest still load.
						TextDisplayItem displayItem = TextDisplayItemFactory.Create(textDisplayItemConfig, textItems);
						if (displayItem != null)
						{
							this.AddItem(displayItem);
						}
					}
					catch { }
				}
			}

			// Loading raises config and collection change events that set HasChanged, so it is
			// reset here and a fresh load does not count as an unsaved change.
			this.HasChanged = false;
		}

		#endregion Config IO

		#region Properties

		public Color BackgroundColor
		{
			get => this.backgroundColor;
			set
			{
				this.backgroundColor = value;
				this.NotifyOfPropertyChange(nameof(this.BackgroundColor));
				this.NotifyOfPropertyChange(nameof(this.BackgroundBrush));
			}
		}

		public Brush BackgroundBrush
		{
			get
			{
				// For example, after changing from Transparent to Red, the next read sees a color
				// mismatch and builds a new brush. A frozen brush cannot be modified, so it is
				// replaced rather than recolored.
				if (this.backgroundBrush == null || this.backgroundBrush.Color != this.BackgroundColor)
				{
					this.backgroundBrush = new SolidColorBrush(this.BackgroundColor);
					this.backgroundBrush.Freeze();
				}

				return this.backgroundBrush;
			}
		}

		public TextConfig HeaderConfig => this.headerConfig;
		public TextConfig LabelConfig => this.labelConfig;
		public ValueTextConfig ValueConfig => this.valueConfig;

		public NotifyOnItemChangedObservableCollection<TextDisplayItem> Items { get; private set; }

		/// <summary>
		/// The handler is subscribed before insertion here and after addition in AddItem;
		/// RemoveItem unsubscribes once.
		/// </summary>
		public void InsertItem(int index, TextDisplayItem item)
		{
			item.RequestConfigureDisplay += this.OnDisplayConfigureRequested;
			this.Items.Insert(index, item);
		}

		public void AddItem(TextDisplayItem item)
		{
			this.Items.Add(item);
			item.RequestConfigureDisplay += this.OnDisplayConfigureRequested;
		}

		public void RemoveItem(TextDisplayItem item)
		{
			item.RequestConfigureDisplay -= this.OnDisplayConfigureRequested;
			this.Items.Remove(item);
		}

		public override PaneLocation PreferredLocation => PaneLocation.Bottom;

		#endregion Properties

		#region Event Handlers

		/// <summary>
		/// Shared by all three configs' PropertyChanged and the item collection's SomethingChanged.
		/// </summary>
		private void OnSomethingChanged(object sender, EventArgs e)
		{
			this.HasChanged = true;
		}

		#endregion Event Handlers

		#region State

		/// <summary>
		/// After the base state is restored, the items and styles are reloaded from ConfigFilePath.
		/// </summary>
		public override void LoadState(XElement state)
		{
			base.LoadState(state);
			this.LoadConfig();
		}

		#endregion State

		#region BackgroundPeriodicTool Overrides

		protected override void OnViewLoaded(object view)
		{
			base.OnViewLoaded(view);
			// Starting here means UpdateData never runs before the view exists.
			this.Start(UpdateIntervalMs, UpdateIntervalMs);
		}

		protected override void UpdateData()
		{
			// If the previous tick is still running, Exchange returns 1 and this tick is skipped,
			// not queued.
			if (Interlocked.Exchange(ref this.inTimerCallback, 1) != 0)
			{
				return;
			}

			try
			{
				var now = TimeController.SystemNow;

				// A snapshot of only the TextDisplayProperty items, so the dispatcher lambda walks
				// the same items that were evaluated even if Items changes meanwhile.
				var items = this.Items.OfType<TextDisplayProperty>().ToList();
				// ValueConfig.Timeout is passed to every item only when OverrideGlobalTimeout is
				// set; otherwise null is passed.
				var textWindowLevelTimeoutOverRide = this.ValueConfig.OverrideGlobalTimeout
					? (TimeSpan?)this.ValueConfig.Timeout
					: null;
				foreach (var item in items)
				{
					item.EvaluateDisplay(now, textWindowLevelTimeoutOverRide);
				}

				// Rendering is queued to the UI dispatcher with the same timestamp and override,
				// so it matches what was just evaluated.
				Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
				{
					foreach (var item in items)
					{
						item.RenderDisplay(now, textWindowLevelTimeoutOverRide);
					}
				});

			}
			catch
			{
			}
			finally
			{
				// Clearing the flag in finally keeps an exception in one tick from blocking all
				// later ticks.
				Interlocked.Exchange(ref this.inTimerCallback, 0);
			}
		}

		protected override void OnDeactivate(bool close)
		{
			// Only a real close detaches the item handlers; a plain deactivation keeps them.
			if (close)
			{
				foreach (TextDisplayItem item in this.Items)
				{
					item.RequestConfigureDisplay -= this.OnDisplayConfigureRequested;
				}
			}

			base.OnDeactivate(close);
		}

		#endregion BackgroundPeriodicTool Overrides

		#region Move Commands

		public bool CanMoveItemUp(TextDisplayItem item)
		{
			// A missing item has index -1, so both it and the first item return false.
			return this.Items.IndexOf(item) > 0;
		}

		public void MoveItemUp(TextDisplayItem item)
		{
			if (this.CanMoveItemUp(item))
			{
				// Swaps the item with the one above it through two indexer writes; for example,
				// the item at index 2 moves to 1 and the item at 1 moves to 2.
				int start = this.Items.IndexOf(item);
				TextDisplayItem itemToMove = this.Items[start];
				TextDisplayItem itemToSwap = this.Items[start - 1];
				this.Items[start - 1] = itemToMove;
				this.Items[start] = itemToSwap;
			}
		}

		public bool CanMoveItemDown(TextDisplayItem item)
		{
			// The last item returns false; for example, with Count 3 and index 2 the test is 2 <
			// 2.
			return this.Items.IndexOf(item) < this.Items.Count - 1;
		}

		public void MoveItemDown(TextDisplayItem item)
		{
			if (this.CanMoveItemDown(item))
			{
				int start = this.Items.IndexOf(item);
				TextDisplayItem itemToMove = this.Items[start];
				TextDisplayItem itemToSwap = this.Items[start + 1];
				this.Items[start] = itemToSwap;
				this.Items[start + 1] = itemToMove;
			}
		}

		#endregion Move Commands

		#region Configure Command

		/// <summary>
		/// Items raise this to open the same dialog as ConfigureCommand.
		/// </summary>
		private void OnDisplayConfigureRequested(object sender, EventArgs e)
		{
			this.Configure();
		}

		public ICommand ConfigureCommand
		{
			get
			{
				// A new command object is created on every get, and its CanExecute checks the role
				// each time.
				return new RelayCommand(
					param => this.Configure(),
					param => this.CanConfigure());
			}
		}

		/// <summary>
		/// Modal dialog with a fixed 600 by 400 size; the config is saved after it closes, whatever
		/// the result.
		/// </summary>
		private void Configure()
		{
			var optionalArguments = new Dictionary<string, object>()
			{
				{ "ShowInTaskbar", false },
				{ "SizeToContent", SizeToContent.Manual },
				{ "Height", 400 },
				{ "Width", 600 }
			};

			DialogHelper.ShowDialog(new ConfigureTextDisplayViewModel(this), settings: optionalArguments);

			this.SaveConfig();
		}

		/// <summary>
		/// Maps the module's required level to the current user's role; any other level, including
		/// none, lets everyone configure.
		/// </summary>
		private bool CanConfigure()
		{
			switch (Module.CredentialRequiredToModifyTextView)
			{
				case SecurityLevel.User:
					return Security.IsUser;
				case SecurityLevel.Supervisor:
					return Security.IsSupervisor;
				case SecurityLevel.Admin:
					return Security.IsAdministrator;
				default:
					return true;
			}
		}

		#endregion Configure Command

		#region Export Config File Command

		public ICommand ExportConfigFileCommand
		{
			get
			{
				return new RelayCommand(
							param => this.Export());
			}
		}

		private void Export()
		{
			try
			{
				// An empty or whitespace path is treated as a cancelled dialog.
				string filePath = FileHelpers.GetSaveFileName("XML Files (*.xml)|*.xml");
				if (!string.IsNullOrWhiteSpace(filePath))
				{
					this.SaveConfig(filePath);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		#endregion Export Config File Command

		#region Import Config File Command

		public ICommand ImportConfigFileCommand
		{
			get
			{
				return new DelegateResultCommand(
					this.Import,
					this.CanImport);
			}
		}

		/// <summary>
		/// A Caliburn.Micro coroutine: the command runs each yielded result in turn, so the dialog
		/// and the question finish before loading starts.
		/// </summary>
		private IEnumerable<IResult> Import()
		{
			var sfd = new Microsoft.Win32.OpenFileDialog
			{
				DefaultExt = ".xml",
				Filter = "XML Files (*.xml)|*.xml",
			};

			yield return Show.CommonDialog(sfd);

			if (this.Items.Any())
			{
				// Only Yes clears the items. No and Cancel both keep them, and the loaded items
				// are appended after them.
				yield return Show.MessageBox(
					"Clear existing items?",
					"Information",
					MessageBoxButton.YesNoCancel,
					MessageBoxImage.Question,
					MessageBoxButton.Yes, mbr =>
					{
						if (mbr.WasSelected(MessageBoxResult.Yes))
						{
							this.Items.Clear();
						}
					});
			}

			try
			{
				// The file name may be empty if the dialog result did not complete; a load failure
				// reaches this catch, so the stored config is not overwritten.
				XDocumentHelper.LoadDocument(sfd.FileName, "Config", this.FromXElement);
				// Persists the import to ConfigFilePath so LoadState restores it next time.
				this.SaveConfig();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Same rule as CanConfigure; it gates all four import commands.
		/// </summary>
		private bool CanImport()
		{
			switch (Module.CredentialRequiredToModifyTextView)
			{
				case SecurityLevel.User:
					return Security.IsUser;
				case SecurityLevel.Supervisor:
					return Security.IsSupervisor;
				case SecurityLevel.Admin:
					return Security.IsAdministrator;
				default:
					return true;
			}
		}

		#endregion Import Config File Command

		#region Export Config File to Clipboard Command

		public ICommand ExportConfigClipboardCommand
		{
			get
			{
				return new RelayCommand(
					param => this.ExportConfigClipboard());
			}
		}

		private void ExportConfigClipboard()
		{
			try
			{
				// The root is named "TextConfig"; FromXElement ignores the root name, so
				// ImportConfigClipboard reads this back.
				Clipboard.SetText(this.ToXElement("TextConfig").ToString());
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		#endregion Export Config File to Clipboard Command

		#region Import Config File from Clipboard Command

		public ICommand ImportConfigClipboardCommand
		{
			get
			{
				return new DelegateResultCommand(
					this.ImportConfigClipboard,
					this.CanImport);
			}
		}

		private IEnumerable<IResult> ImportConfigClipboard()
		{
			// Without text on the clipboard the coroutine ends silently.
			if (!Clipboard.ContainsText())
			{
				yield break;
			}

			XElement configElement;
			try
			{
				// A parse failure shows the error and ends before the user is asked about clearing
				// items.
				configElement = XElement.Parse(Clipboard.GetText());
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				yield break;
			}

			if (this.Items.Any())
			{
				yield return Show.MessageBox(
					"Clear existing items?",
					"Information",
					MessageBoxButton.YesNoCancel,
					MessageBoxImage.Question,
					MessageBoxButton.Yes, mbr =>
					{
						if (mbr.WasSelected(MessageBoxResult.Yes))
						{
							this.Items.Clear();
						}
					});
			}
			try
			{
				// Like the file import, items are appended unless the user chose to clear them.
				this.FromXElement(configElement);
				this.SaveConfig();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		#endregion Import Config File from Clipboard Command

		#region Import Style Config File Command

		public ICommand ImportStyleFileCommand
		{
			get
			{
				return new DelegateResultCommand(
					this.ImportStyleFile,
					this.CanImport);
			}
		}

		/// <summary>
		/// No clear prompt here, because a style import leaves Items untouched.
		/// </summary>
		private IEnumerable<IResult> ImportStyleFile()
		{
			var sfd = new Microsoft.Win32.OpenFileDialog
			{
				DefaultExt = ".xml",
				Filter = "XML Files (*.xml)|*.xml",
			};

			yield return Show.CommonDialog(sfd);

			try
			{
				// LoadStyle traces its own failures, so a bad file usually changes nothing and
				// still reaches SaveConfig.
				this.LoadStyle(sfd.FileName);
				this.SaveConfig();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		#endregion Import Style Config File Command

		#region Export Style Config File Command

		public ICommand ExportStyleFileCommand
		{
			get
			{
				return new RelayCommand(
					param => this.ExportStyleFile());
			}
		}

		private void ExportStyleFile()
		{
			try
			{
				string filePath = FileHelpers.GetSaveFileName("XML Files (*.xml)|*.xml");
				if (!string.IsNullOrWhiteSpace(filePath))
				{
					this.SaveStyle(filePath);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}


		#endregion Export Style Config File Command

		#region Export Style Config to Clipboard Command

		public ICommand ExportStyleClipboardCommand
		{
			get
			{
				return new RelayCommand(
					param => this.ExportStyleClipboard());
			}
		}

		private void ExportStyleClipboard()
		{
			try
			{
				// The root is named "StyleConfig", which LoadStyle also accepts from a file.
				Clipboard.SetText(this.StyleToXElement("StyleConfig").ToString());
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		#endregion Export Style Config to Clipboard Command

		#region Import Style Config from Clipboard Command

		public ICommand ImportStyleClipboardCommand
		{
			get
			{
				return new DelegateResultCommand(
					this.ImportStyleClipboard,
					this.CanImport);
			}
		}

		private IEnumerable<IResult> ImportStyleClipboard()
		{
			if (!Clipboard.ContainsText())
			{
				yield break;
			}

			try
			{
				// Parse and apply share one try block, so either failure shows the error and skips
				// the save.
				XElement styleConfigElement = XElement.Parse(Clipboard.GetText());
				this.StyleFromXElement(styleConfigElement);
				this.SaveConfig();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		#endregion Import Style Config from Clipboard Command

		#region Layout Management

		/// <summary>
		/// The dialog opens only when IoC.Get returns a layout service; this panel is passed to the
		/// dialog's view model.
		/// </summary>
		public void LoadLayout()
		{
			var textLayoutService = IoC.Get<ITextLayoutService>();

			if (textLayoutService != null)
			{
				var optionalArguments = new Dictionary<string, object>()
				{
					{ "Height", 300 },
					{ "SizeToContent", SizeToContent.Manual },
					{ "Width", 200 },
					{ "CanResize", true }
				};
				DialogHelper.ShowDialog(new LoadLayoutViewModel(textLayoutService, this), settings: optionalArguments);
			}
		}

		public bool CanLoadLayout()
		{
			return true;
		}

		public void SaveLayout()
		{
			var textLayoutService = IoC.Get<ITextLayoutService>();

			if (textLayoutService != null)
			{
				var optionalArguments = new Dictionary<string, object>()
				{
					{ "Height", 300 },
					{ "SizeToContent", SizeToContent.Manual },
					{ "Width", 200 },
					{ "CanResize", true }
				};
				DialogHelper.ShowDialog(new SaveLayoutViewModel(textLayoutService, this), settings: optionalArguments);
			}
		}

		public bool CanSaveLayout()
		{
			// Saving a layout needs at least one item.
			return this.Items.Count > 0;
		}
		#endregion

		#region IHaveConfigurableBackgroundColor

		/// <summary>
		/// Id of the persistent layout this panel is linked to; Guid.Empty means none.
		/// </summary>
		public Guid PersistentTextLayoutId { get; set; }

		#endregion IHaveConfigurableBackgroundColor

		#region Window closing event

		/// <summary>
		/// Set by any config or item change and reset after FromXElement finishes loading.
		/// </summary>
		public bool HasChanged { get; set; }

		/// Override the closing to warn the user to save their settings
		/// or persist their selection to an existing persistence layout.
		public override void TryClose(bool? dialogResult = null)
		{
			// Changed and unlinked: Yes opens the save dialog and then closes, No closes, and
			// Cancel leaves the window open.
			if (this.HasChanged && this.PersistentTextLayoutId == Guid.Empty)
			{
				var result = MessageBox.Show("Closing Text Window - Do you wish to save this layout?",
					"Closing Text Window", MessageBoxButton.YesNoCancel);
				if (result == MessageBoxResult.Yes)
				{
					this.SaveLayout();
					base.TryClose(dialogResult);
				}
				else if (result == MessageBoxResult.No)
				{
					base.TryClose(dialogResult);
				}
			}
			else if (this.HasChanged == true)
			{
				var textLayoutService = IoC.Get<ITextLayoutService>();

				if (textLayoutService != null)
				{
					var persistentTextLayout = textLayoutService.Layouts
						.Where(s => s.Id == this.PersistentTextLayoutId).FirstOrDefault();
					if (persistentTextLayout != null)
					{
						persistentTextLayout.LayoutElement = this.ToXElement("LayoutElement");
						textLayoutService.SaveConfig();
					}
				}

				base.TryClose(dialogResult);
			}
			else
			{
				// Nothing has changed, so the window closes without asking.
				base.TryClose(dialogResult);
			}
		}

		#endregion Window closing event
	}
}
