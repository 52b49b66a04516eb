/*
 * Lets the user save the current view's layout, either as a new persisted layout or over a
 * selected existing one, and delete saved layouts. The two public constructors each store one view
 * model: either a tabular text display or a big-text view. Whichever is set decides which layouts
 * are listed and how the layout is serialized. Save turns that view into XML, writes the config
 * through the layout service and closes the dialog. Validation for the name and description comes
 * from the IDataErrorInfo indexer.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using System.Xml.Linq;
using ElleVo.Common.Commands;

namespace ElleVo.BigTextView.ViewModels
{
	internal class SaveLayoutViewModel : WindowBase, IDataErrorInfo, IAddRemove
	{
		/// <summary>
		/// Bit flags for the fields that failed validation. The indexer ORs them into
		/// propertyError.
		/// </summary>
		[Flags]
		private enum PropertyFields
		{
			Name = 0x1,
			Description = 0x2,
		}


		ITextLayoutService textLayoutService;
		/// <summary>
		/// A non-null textDisplayVM marks tabular mode. It decides both the AvailableLayouts filter
		/// and the IsTabular flag written on save.
		/// </summary>
		TextDisplayViewModel textDisplayVM;
		BigTextViewModel bigTextVM;

		bool isNewLayout;
		string newLayoutName;
		string newLayoutDescription;
		PersistentTextLayout selectedLayout;

		RelayCommand saveCommand;
		RelayCommand cancelCommand;


		PropertyFields propertyError;
		bool error;

		/// <summary>
		/// Sets the defaults shared by both public constructors. The add/remove buttons get only
		/// Remove and call back into CanRemove and Remove here.
		/// </summary>
		internal SaveLayoutViewModel()
			: base()
		{
			DisplayName = "Save Layout";

			NewLayoutName = "New Layout";
			NewLayoutDescription = "--";
			AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.Remove, this);
		}

		public SaveLayoutViewModel(ITextLayoutService textLayoutService,
			TextDisplayViewModel textDisplayVM) : this()
		{
			// The service is loaded before it is stored, so AvailableLayouts reads layouts that
			// are already loaded.
			if (textLayoutService != null && textLayoutService.IsLoaded == false)
			{
				textLayoutService.LoadConfig(null);
			}

			this.textLayoutService = textLayoutService;
			this.textDisplayVM = textDisplayVM;
		}

		public SaveLayoutViewModel(ITextLayoutService textLayoutService,
			BigTextViewModel bigTextVM) : this()
		{
			if (textLayoutService != null && textLayoutService.IsLoaded == false)
			{
				textLayoutService.LoadConfig(null);
			}

			this.textLayoutService = textLayoutService;
			this.bigTextVM = bigTextVM;
		}

		public bool IsNewLayout
		{
			get { return isNewLayout; }
			set { isNewLayout = value; NotifyOfPropertyChange("IsNewLayout"); }
		}

		public string NewLayoutName
		{
			get { return newLayoutName; }
			set { newLayoutName = value; NotifyOfPropertyChange("NewLayoutName"); }
		}

		public string NewLayoutDescription
		{
			get { return newLayoutDescription; }
			set { newLayoutDescription = value; NotifyOfPropertyChange("NewLayoutDescription"); }
		}

		public IEnumerable<PersistentTextLayout> AvailableLayouts
		{
			// Re-queried on every read. In tabular mode only layouts with IsTabular true are
			// listed, otherwise only non-tabular ones, so Remove's change notification makes the
			// view refresh the list.
			get { return textLayoutService.Layouts.Where(s => s.IsTabular == (textDisplayVM != null)); }
		}

		public PersistentTextLayout SelectedLayout
		{
			get { return selectedLayout; }
			set { selectedLayout = value; NotifyOfPropertyChange("SelectedLayout"); }
		}

		public ICommand SaveCommand
		{
			get
			{
				// Created on first access and reused. CanSave drives whether the command is
				// enabled.
				return saveCommand ??
					(saveCommand = new RelayCommand(
					param =>
					{
						Save();
					},
					param =>
					{
						return CanSave();
					}));
			}
		}

		void Save()
		{
			if (IsNewLayout)
			{
				// Gets a fresh Guid and serializes whichever view model is set under the element
				// name "LayoutElement". The layout is added to the service before the config is
				// saved.
				PersistentTextLayout txl = new PersistentTextLayout
				{
					Name = NewLayoutName,
					Id = Guid.NewGuid(),
					Description = newLayoutDescription,
					LayoutElement = textDisplayVM != null ? textDisplayVM.ToXElement("LayoutElement") : bigTextVM.ToXElement("LayoutElement"),
					IsTabular = textDisplayVM != null
				};

				textLayoutService.Add(txl);
				textLayoutService.SaveConfig(null);
			}
			else
			{
				// Starts at Yes, so an overwrite with no items in the current view goes ahead
				// without a prompt.
				MessageBoxResult overwriteResponse = MessageBoxResult.Yes;
				if (textDisplayVM != null)
				{
					if (textDisplayVM.Items.Count > 0)
						overwriteResponse = MessageBox.Show("You are about to overwrite a saved text layout with" +
							" the items in the current view. Do you wish to proceed?", "Save Layout",
							MessageBoxButton.OKCancel);
				}
				else if (bigTextVM != null && bigTextVM.RowItems.Count > 0)
				{
					overwriteResponse = MessageBox.Show("You are about to overwrite a saved text layout with" +
						" the items in the current view. Do you wish to proceed?", "Save Layout",
						MessageBoxButton.OKCancel);
				}


				// An overwrite replaces only LayoutElement and IsTabular. The selected layout
				// keeps its Name, Id and Description.
				if (overwriteResponse == MessageBoxResult.Yes)
				{
					if (textDisplayVM != null)
					{
						SelectedLayout.LayoutElement = textDisplayVM.ToXElement("LayoutElement");
						SelectedLayout.IsTabular = true;
						textLayoutService.SaveConfig(null);
					}
					else if (bigTextVM != null)
					{
						SelectedLayout.LayoutElement = bigTextVM.ToXElement("LayoutElement");
						SelectedLayout.IsTabular = false;
						textLayoutService.SaveConfig(null);
					}
				}
			}

			// Runs after either branch, whether or not the overwrite went ahead.
			TryClose(true);
		}

		public bool CanSave()
		{
			// Enabled by a selection, even in new mode, or by new mode with a non-empty name. For
			// example, with IsNewLayout false and nothing selected, Save is disabled.
			return (SelectedLayout != null || (IsNewLayout && !string.IsNullOrEmpty(NewLayoutName)));
		}

		public ICommand CancelCommand
		{
			get
			{
				return cancelCommand ??
					(cancelCommand = new RelayCommand(
					param =>
					{
						TryClose();
					},
					param =>
					{
						return true;
					}));
			}
		}


		public string Error
		{
			get { return null; }
		}

		public bool IsError()
		{
			return error;
		}

		/// <summary>
		/// Checks "Name" in order: empty, then any character that is not a letter, digit or
		/// whitespace, then whitespace only. "My Layout 2" passes. "A-B" fails on '-'. "   " passes
		/// the character check and is caught by the third test.
		/// </summary>
		public string this[string property]
		{
			get
			{
				string errorMessage = null;
				switch (property)
				{
					case "Name":

						if (string.IsNullOrEmpty(NewLayoutName))
						{
							errorMessage = "Please Specify a name";
							propertyError |= PropertyFields.Name;
						}
						else if (NewLayoutName.Where(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c)).Any())
						{
							errorMessage = "Name must contains only letters numbers and spaces";
							propertyError |= PropertyFields.Name;
						}
						else if (string.IsNullOrWhiteSpace(NewLayoutName))
						{
							errorMessage = "Name cannot be blank";
							propertyError |= PropertyFields.Name;
						}

						break;

					case "Description":

						// The default "--" contains non-letter characters, so it fails this check
						// until the description is edited.
						if (NewLayoutDescription.Where(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c)).Any())
						{
							errorMessage = "Description must contains only letters numbers and spaces";
							propertyError |= PropertyFields.Description;
						}
						break;

				}

				// True when any flag bit has been set.
				error = propertyError > 0;
				return errorMessage;
			}
		}

		public bool CanRemove()
		{
			return SelectedLayout != null;
		}

		/// <summary>
		/// After removal the list is re-raised and the last remaining layout of the current kind is
		/// selected, or null if none is left, before the config is persisted.
		/// </summary>
		public void Remove()
		{
			var result = ElleVo.Framework.MessageBox.Show("Are you sure you wish to delete this text layout?", "Delete text layout",
				MessageBoxButton.OKCancel, MessageBoxImage.Warning);

			if (result == MessageBoxResult.Yes)
			{
				textLayoutService.Remove(SelectedLayout);
				NotifyOfPropertyChange("AvailableLayouts");
				SelectedLayout = AvailableLayouts.LastOrDefault();
				textLayoutService.SaveConfig(null);
			}
		}

		public bool CanAdd()
		{
			return true;
		}

		public void Add()
		{

		}

		public AddRemoveButtonsViewModel AddRemoveButtonsViewModel
		{
			get;
			set;
		}
	}
}
