/*
 * Backs the cable bodies screen: it wraps each CableBodyItem of the shared Config in a
 * CableBodyItemViewModel row and keeps the row collection and Config.CableBodies aligned index for
 * index, so that Config.NextBodyIndex can address both lists. Commands set the next body from the
 * selection, insert a copy of the selected body, delete it, or replace the whole list from a file
 * the user picks. Insert and delete shift NextBodyIndex so it keeps marking the same body, and
 * each change to it raises a notification for NextCableBody. CableBodyItemViewModel forwards its
 * properties to the item and formats actual and delta distances as text.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.ConnectionService.DitGo.Models;
using Config = ElleVo.ConnectionService.DitGo.Models.Config;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using Microsoft.Win32;

namespace ElleVo.ConnectionService.DitGo.ViewModels
{
	#region CableBodiesViewModel class

	/// <summary>
	/// Cable bodies management UI
	/// </summary>
	internal class CableBodiesViewModel : Screen
	{
		/// <summary>
		/// Data model
		/// </summary>
		public Config Config { get; }

		/// <summary>
		/// Constructor
		/// </summary>
		public CableBodiesViewModel(Config config)
		{
			DisplayName = "Cable bodies";
			Config = config;
			// Rows are built in the order of config.CableBodies, which sets up the index alignment
			// that NextCableBody, insert and delete rely on.
			CableBodies = new AddRangeObservableCollection<CableBodyItemViewModel>(config.CableBodies.Select(i =>
			{
				return new CableBodyItemViewModel(i);
			}));
		}

		#region SetAsNextCommand

		private RelayCommand? setAsNextCommand;

		public ICommand SetAsNextCommand
		{
			get
			{
				// The ??= builds the command on the first read and returns the same instance
				// afterwards; it is enabled only while a row is selected.
				return this.setAsNextCommand ??= new RelayCommand(_ =>
				{
					SetAsNext();
				}, _ => this.SelectedCableBody != null);
			}
		}

		/// <summary>
		/// Moves the next-body marker to the selected row through the NextCableBody setter, which
		/// turns the row into an index; with no selection it does nothing.
		/// </summary>
		void SetAsNext()
		{
			if (SelectedCableBody != null)
			{
				NextCableBody = SelectedCableBody;
			}
		}
		#endregion SetAsNextCommand

		#region ImportCableBody

		private ICommand? importCableBodiesCommand;

		public ICommand ImportCableBodiesCommand
		{
			get
			{
				// The import command can run only while Security.IsSupervisor is true.
				return this.importCableBodiesCommand ??= new AsyncDelegateCommand(ImportCableBodyDataAsync,() => Security.IsSupervisor);
			}
		}

		/// <summary>
		/// Lets the user pick a file, loads cable bodies from it and, when the loader returns a
		/// list, swaps it into Config and rebuilds every row from it. A cancelled dialog leaves
		/// FileName empty, so nothing changes. Any exception from the dialog or the load is shown
		/// in an error message box instead of propagating.
		/// </summary>
		async Task ImportCableBodyDataAsync()
		{
			try
			{
				OpenFileDialog ofd = new OpenFileDialog
				{
					Title = "Select Cable Body File",
					CheckFileExists = true
				};
				
				await Show.CommonDialog(ofd).ExecuteAsync();


				if (!string.IsNullOrEmpty(ofd.FileName))
				{

					{
						var cableBodyItems = await CableDataImporter.LoadCableBodyItemsAsync(ofd.FileName);
						if (cableBodyItems != null)
						{
							// EnsureValid runs right after the swap, and the rows are then rebuilt
							// from the same items Config now holds, which restores the alignment
							// between both lists.
							Config.CableBodies = cableBodyItems;
							Config.EnsureValid();
							Config.CableBodiesFileName = ofd.FileName;
							// Reset replaces all rows in one step rather than one change per item.
							CableBodies.Reset(cableBodyItems.Select(i =>
							{
								return new CableBodyItemViewModel(i);
							}));
						}
					}
				}
			}

			catch (Exception e)
			{
				MessageBox.Show("Error: " + e.Message, "Import Error", MessageBoxButton.OK, MessageBoxImage.Error);

			}
		}
		#endregion ImportCableBody

		#region Index tracking

		public AddRangeObservableCollection<CableBodyItemViewModel> CableBodies { get; }

		public CableBodyItemViewModel? SelectedCableBody { get; set; }

		/// <summary>
		/// Maps Config.NextBodyIndex to a row. With 3 bodies, indices 0 to 2 return a row while -1
		/// or 3 return null. Setting null is ignored; setting a row that is not in the list stores
		/// -1 from IndexOf.
		/// </summary>
		public CableBodyItemViewModel? NextCableBody
		{
			get
			{
				Config.EnsureValid();
				// The range is checked against the model list but the row list is indexed, which
				// holds only while the two stay aligned.
				if (Config.NextBodyIndex < 0 || Config.NextBodyIndex > Config.CableBodies.Count - 1)
					return null;
				return CableBodies[Config.NextBodyIndex];
			}

			set
			{
				if (value == null)
					return;

				Config.NextBodyIndex = CableBodies.IndexOf(value);
				NotifyOfPropertyChange(nameof(NextCableBody));
			}
		}

		#endregion Index tracking

		#region InsertCableBody
		void InsertCableBody()
		{
			if (this.SelectedCableBody == null) { return; }

			var index = this.CableBodies.IndexOf(SelectedCableBody);
			if (index == -1) { return; }

			var newCableBody = new CableBodyItem(SelectedCableBody.Item);
			// The suffix sets the copy apart from its source, e.g. an ItemId of "B7" becomes
			// "B7_". With NextBodyIndex 2, inserting at 1 moves it to 3, while inserting at 2
			// leaves it at 2.
			newCableBody.ItemId +="_";

			// Model and row lists are changed at the same index to keep them aligned;
			// NextBodyIndex is shifted when the copy goes before it, so it keeps marking the same
			// body; a copy put in at the next body becomes the next body.
			Config.CableBodies.Insert(index, newCableBody);
			this.CableBodies.Insert(index, new CableBodyItemViewModel(newCableBody));
			if (index < Config.NextBodyIndex)
				Config.NextBodyIndex++;
			NotifyOfPropertyChange(nameof(NextCableBody));
		}
		private ICommand? insertCableBodyCommand;
		public ICommand InsertCableBodyCommand
		{
			get
			{
				// Inserting needs both a selected row and supervisor rights.
				return this.insertCableBodyCommand ??= new RelayCommand(_ =>
				{
					InsertCableBody();
				}, _ => this.SelectedCableBody != null && Security.IsSupervisor);
			}
		}
		#endregion InsertCableBody
		

		#region DeleteCableBody

		/// <summary>
		/// Removes the selected body from both lists at the same index. Removing a body before the
		/// next one shifts it down, e.g. next index 3 and delete at 1 gives 2. Deleting the next
		/// body itself leaves the index as is, so it then marks the body that followed, or points
		/// past the end, which NextCableBody reports as null.
		/// </summary>
		void DeleteCableBody()
		{
			if (this.SelectedCableBody == null) { return; }
			var index = this.CableBodies.IndexOf(SelectedCableBody);
			if (index == -1) { return; }

			Config.CableBodies.RemoveAt(index);
			this.CableBodies.RemoveAt(index);
			if (index < Config.NextBodyIndex)
				Config.NextBodyIndex--;
			NotifyOfPropertyChange(nameof(NextCableBody));
		}
		private ICommand? deleteCableBodyCommand;
		public ICommand DeleteCableBodyCommand
		{
			get
			{
				return this.deleteCableBodyCommand ??= new RelayCommand(_ =>
				{
					DeleteCableBody();
				}, _ => this.SelectedCableBody != null && Security.IsSupervisor);
			}
		}
		#endregion DeleteCableBody

	}
	#endregion CableBodiesViewModel class

	#region CableBodyItemViewModel class 

	/// <summary>
	/// Create/edit cable body types
	/// Simply a view on the model
	/// </summary>
	internal class CableBodyItemViewModel:PropertyChangedBase
	{
		/// <summary>
		/// Each property reads and writes the wrapped item directly, so edits land in Config with
		/// no separate save step; only the ActualDistance setter raises change notifications.
		/// </summary>
		public CableBodyItemViewModel(CableBodyItem item)
		{
			Item = item;
		}

		public CableBodyItem Item { get; }

		public string DisplayName => this.Item.DisplayName;

		public string ItemId { get => this.Item.ItemId; set => this.Item.ItemId = value; }

		public string ItemType { get => this.Item.ItemType; set => this.Item.ItemType = value; }

		public string TypeId { get => this.Item.TypeId; set => this.Item.TypeId = value; }

		public Length CableDistance { get => this.Item.CableDistance; set => this.Item.CableDistance = value; }

		public string Category { get => this.Item.Category; set => this.Item.Category = value; }

		/// <summary>
		/// Empty until the item holds a valid actual distance; otherwise actual minus the cable
		/// distance, e.g. an actual of 105 m against a cable distance of 100 m gives 5 m.
		/// </summary>
		public string DeltaDistance
		{
			get
			{
				if (!Item.ActualDistance.IsValid)
				{
					return string.Empty;
				}
				var delta = Item.ActualDistance - Item.CableDistance;
				return delta.ToString();
			}
		}

		public string ActualDistance
		{
			get
			{
				if(!Item.ActualDistance.IsValid)
				{ 
					return string.Empty;
				}
				return Item.ActualDistance.ToDistanceString();
			}

			// Text that Length.Parse does not turn into a valid length is ignored and the old
			// value stays; a valid one also refreshes DeltaDistance, which is derived from it.
			set
			{
				var actualDistance = Length.Parse(value);
				if(actualDistance.IsValid)
				{
					Item.ActualDistance = actualDistance;
					NotifyOfPropertyChange(nameof(ActualDistance));
					NotifyOfPropertyChange(nameof(DeltaDistance));
				}
			}
		}
	}

	#endregion CableBodyItemViewModel class
}
