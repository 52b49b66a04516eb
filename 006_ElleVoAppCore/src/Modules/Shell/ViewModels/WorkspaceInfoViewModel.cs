/*
 * Editable copy of one workspace's name and description for a settings view, plus commands that
 * act on the whole workspace. The constructor copies the values from the WorkspaceViewModel, and
 * edits stay local until SaveChanges writes back the ones that differ. HasChanges compares against
 * the live workspace. The save, load and clear commands hand off to the workspace's package
 * methods and are always enabled.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using System;
using System.IO;
using System.Windows.Input;

namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
	public class WorkspaceInfoViewModel : ViewModelBase
	{
		private readonly WorkspaceViewModel workspaceViewModel;
		private string name;
		private string description;


		public WorkspaceInfoViewModel(WorkspaceViewModel workspaceViewModel)
		{
			this.workspaceViewModel = workspaceViewModel;

			Name = workspaceViewModel.DisplayName;
			Description = workspaceViewModel.Description;
			// Captured once at construction; later changes on the workspace are not reflected
			// here.
			IsActive = workspaceViewModel.IsActive;
		}

		public WorkspaceViewModel WorkspaceViewModel => workspaceViewModel;

		public int Id => workspaceViewModel.Id;
		

		public string Name
		{
			get => name;
			set
			{
				if (value != name)
				{
					name = value;
					RaisePropertyChanged(nameof(Name));
				}
			}
		}
		
		public string Description
		{
			get => description;
			set
			{
				if (value != description)
				{
					description = value;
					RaisePropertyChanged(nameof(Description));
				}
			}
		}

		public bool IsActive { get; private set; }


		private RelayCommand saveAsCommand;
		/// <summary>
		/// Created lazily on first access and reused afterwards; CanSaveAs returns true, so the
		/// command is always enabled.
		/// </summary>
		public ICommand SaveAsCommand => saveAsCommand ?? (saveAsCommand = new RelayCommand(param => this.SaveAs(), param => this.CanSaveAs()));
		private void SaveAs()
		{
			// Suggests the workspace name with the package extension, e.g. Name "Test" gives
			// "Test.wpkg"; an empty name offers no default file name.
			var initialFileName = !string.IsNullOrEmpty(Name)
				? Path.ChangeExtension(Name, WorkspaceViewModel.ArchiveExtension)
				: null;

			string fileName = FileHelpers.GetSaveFileName(WorkspaceViewModel.ArchiveFileFilter, initialFileName, "Save File");
			// An empty result means the dialog was cancelled, so nothing is saved.
			if (string.IsNullOrEmpty(fileName))
				return;

			workspaceViewModel.SaveToArchive(fileName);
		}
		public bool CanSaveAs() => true;


		private RelayCommand loadCommand;
		public ICommand LoadCommand => loadCommand ?? (loadCommand = new RelayCommand(param => this.Load(), param => this.CanLoad()));
		private void Load()
		{
			try
			{
				// Makes sure the workspace directory exists before the dialog opens; any failure
				// here or while loading the package is shown in a message box instead of
				// propagating.
				Directory.CreateDirectory(WorkspaceViewModel.WorkspaceDirectory);

				string fileName = FileHelpers.GetOpenFileName(WorkspaceViewModel.ArchiveFileFilter, "Open File");
				if (!string.IsNullOrEmpty(fileName))
					workspaceViewModel.LoadFromArchive(fileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}

		}
		public bool CanLoad() => true;


		private RelayCommand clearCommand;
		public ICommand ClearCommand => clearCommand ?? (clearCommand = new RelayCommand(param => this.Clear(), param => this.CanClear()));
		private void Clear()
		{
			workspaceViewModel.ClearWorkspace();
		}
		public bool CanClear() => true;


		public bool HasChanges()
		{
			// Compares the local copies against the workspace's current values, so a change made
			// directly on the workspace after construction also counts as a difference.
			return (name != workspaceViewModel.DisplayName)
				|| (description != workspaceViewModel.Description);
		}

		public void SaveChanges()
		{
			// Only values that differ are assigned, so the workspace is touched just for fields
			// that were edited.
			if (workspaceViewModel.DisplayName != name)
				workspaceViewModel.DisplayName = name;

			if (workspaceViewModel.Description != description)
				workspaceViewModel.Description = description;
		}



	}
}
