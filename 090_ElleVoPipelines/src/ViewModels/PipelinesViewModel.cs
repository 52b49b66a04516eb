/*
 * Keeps an editable list of pipelines in step with a pipeline service and hosts an editor for the
 * current selection. The list mirrors the service through its added and removed events. Selecting
 * one pipeline creates a PipelineViewModel; selecting several creates a MultiPipelineViewModel.
 * New pipelines, whether added, copied or not yet saved, carry Guid.Empty. They exist only as the
 * selection until SaveChanges gives them an id and adds them to the service. Loading imports files
 * and adds the results to the service directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Events;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.Routes;
using ElleVo.NavViewCore.Routes.Importers;
using ElleVo.Pipelines.Models;
using ElleVo.ResourceLibrary;
using System.Windows.Input;
using ElleVo.Framework.Modules;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Routes.ViewModels;

namespace ElleVo.Pipelines.ViewModels
{
	public class PipelinesViewModel : SaveableScreen, IAddRemove
	{
		private IPipelineService pipelineService;
		private AddRemoveButtons addRemoveButtons;
		private Pipeline selectedPipeline;
		private IEnumerable<Pipeline> selectedPipelines;
		private IPipelineViewModel selectedPipelineVM;
		private RelayCommand copyPipelineCommand;
		private RelayCommand loadPipelineCommand;
		private RelayCommand exportRouteCommand;

		/// <summary>
		/// Assigning PipelineService fills Pipelines and selects the first entry.
		/// </summary>
		public PipelinesViewModel(IPipelineService pipelineService, DialogButtons buttons = DialogButtons.Ok | DialogButtons.Apply | DialogButtons.Cancel)
			: base(buttons)
		{
			if (pipelineService == null) throw new ArgumentNullException("pipelines");

			this.DisplayName = "Pipelines";

			this.addRemoveButtons = AddRemoveButtons.Add | AddRemoveButtons.Remove;
			this.AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(this.addRemoveButtons, this);

			this.Pipelines = new BindableCollection<Pipeline>();
			this.PipelineService = pipelineService;
		}

		protected override void OnDeactivate(bool close)
		{
			// A multi-selection editor is dropped on deactivation. Closing also sets the service
			// to null, which unsubscribes and empties the list.
			if (this.SelectedPipelineVM is MultiPipelineViewModel) this.SelectedPipelineVM = null;

			base.OnDeactivate(close);
			if (close)
				this.PipelineService = null;
		}
		private void OnPipelineAdded(object sender, EventArgs<Pipeline> args)
		{
			this.Pipelines.Add(args.Value);
		}

		/// <summary>
		/// Keeps the selection at the same position when the selected pipeline is removed. Example:
		/// with three pipelines and index 2 selected, removal leaves a count of 2, so the index is
		/// clamped to 1. An emptied list yields -1 and clears the selection.
		/// </summary>
		private void OnPipelineRemoved(object sender, EventArgs<Pipeline> args)
		{
			if (args.Value == null)
				return;

			var pipeline = args.Value;
			var index = -1;
			if (pipeline == this.selectedPipeline)
				index = this.Pipelines.IndexOf(pipeline);

			this.Pipelines.Remove(pipeline);
			if (index != -1)
			{
				if (index >= this.Pipelines.Count) index = this.Pipelines.Count - 1;

				if (index >= 0)
					this.SelectedPipeline = this.Pipelines[index];
				else
					this.SelectedPipeline = null;
			}
		}

		/// <summary>
		/// Swapping services unhooks and clears the old one before loading and hooking the new one.
		/// Assigning the same instance does nothing.
		/// </summary>
		private IPipelineService PipelineService
		{
			get { return this.pipelineService; }
			set
			{
				if (this.pipelineService != value)
				{
					if (this.pipelineService != null)
					{
						this.pipelineService.PipelineAdded -= OnPipelineAdded;
						this.pipelineService.PipelineRemoved -= OnPipelineRemoved;
						this.Pipelines.Clear();
					}
					this.pipelineService = value;
					if (this.pipelineService != null)
					{
						this.Pipelines.AddRange(this.pipelineService.Pipelines);
						this.pipelineService.PipelineAdded += OnPipelineAdded;
						this.pipelineService.PipelineRemoved += OnPipelineRemoved;
						this.SelectedPipeline = this.Pipelines.FirstOrDefault();
					}
				}
			}
		}

		public BindableCollection<Pipeline> Pipelines { get; private set; }

		public Pipeline SelectedPipeline
		{
			get { return selectedPipeline; }
			set
			{
				if (value != selectedPipeline)
				{
					selectedPipeline = value;
					// Only the field is cleared, so switching to single selection raises no
					// SelectedPipelines notification.
					this.selectedPipelines = null;

					if (this.selectedPipeline != null)
						this.SelectedPipelineVM = new PipelineViewModel(this.selectedPipeline, DialogButtons.None);
					else
						this.SelectedPipelineVM = null;

					this.NotifyOfPropertyChange("SelectedPipeline");
				}
			}
		}
		public IEnumerable<Pipeline> SelectedPipelines
		{
			get { return selectedPipelines; }
			set
			{
				if (value != selectedPipelines)
				{
					this.selectedPipelines = value;
					// The single selection is cleared through the field, so no SelectedPipeline
					// notification is raised. A null value leaves the current editor in place.
					this.selectedPipeline = null;

					if (this.selectedPipelines != null)
						this.SelectedPipelineVM = new MultiPipelineViewModel(this.selectedPipelines);

					this.NotifyOfPropertyChange("SelectedPipelines");
				}
			}
		}
		public IPipelineViewModel SelectedPipelineVM
		{
			get { return this.selectedPipelineVM; }
			set
			{
				if (value != this.selectedPipelineVM)
				{
					this.selectedPipelineVM = value;
					this.NotifyOfPropertyChange("SelectedPipelineVM");
				}
			}
		}
		public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

		/// <summary>
		/// The new pipeline is not added to Pipelines or the service here; SaveChanges does that.
		/// </summary>
		public void Add()
		{
			Pipeline pipeline = new Pipeline(Guid.Empty);
			this.SelectedPipeline = pipeline;
		}
		public bool CanAdd()
		{
			return Security.IsUser;
		}
		public bool CanRemove()
		{
			return (this.SelectedPipeline != null || this.SelectedPipelines != null) && Security.IsSupervisor;
		}
		public void Remove()
		{
			var result = MessageBox.Show("This will remove the selected pipeline(s)?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
			{
				if (this.SelectedPipeline != null)
				{
					// An unsaved pipeline was never in the service, so it is only deselected. The
					// selection then moves to the last listed pipeline.
					if (this.SelectedPipeline.Id == Guid.Empty)
					{
						// this is a new pipeline, remove from the page view and move on
						this.SelectedPipeline = null;
						this.SelectedPipeline = this.Pipelines.LastOrDefault();
					}
					else
						this.pipelineService.Remove(this.SelectedPipeline);
				}
				else if (this.SelectedPipelines != null)
				{
					// The selection is copied first because each removal can change Pipelines
					// while the loop runs.
					foreach (Pipeline pipeline in this.SelectedPipelines.ToList())
						this.pipelineService.Remove(pipeline);
				}
			}
		}

		public ICommand CopyPipelineCommand
		{
			get
			{
				if (copyPipelineCommand == null)
				{
					copyPipelineCommand = new RelayCommand(
							param => CopyPipeline(),
							param => CanCopyPipeline()
						);
				}
				return copyPipelineCommand;
			}
		}
		/// <summary>
		/// Builds an unsaved duplicate with freshly identified nodes and selects it for editing.
		/// </summary>
		private void CopyPipeline()
		{
			Pipeline copy = new Pipeline(Guid.Empty);

			const int maxTries = 5;

			var copyName = selectedPipeline.Name + " Copy";
			int i;
			// Tries up to five names, "Name Copy" and then "Name Copy(2)" through "Name Copy(5)",
			// and ignores pipelines sharing the source's id. If "Name Copy(5)" is also taken, i
			// reaches 6 and the copy is abandoned.
			for (i = 1; i <= maxTries;)
			{
				if (this.Pipelines.FirstOrDefault(x =>
							x.Name == copyName &&
							x.Id != selectedPipeline.Id
				) == null)
					break;
				else
					copyName = $"{selectedPipeline.Name} Copy({++i})";
			}

			if (i > maxTries)
			{
				MessageBox.Show(
						string.Format("Unable to create unique name for copy of pipeline {0}", selectedPipeline.Name),
						"Pipeline Copy Warning", MessageBoxButton.OK);
				return;
			}

			copy.Name = copyName;
			var nodes = new List<Node>();
			foreach (var node in this.selectedPipeline.Nodes)
			{
				nodes.Add(Node.UniqueNewCopy(Guid.NewGuid(), node));
			}
			copy.Description = this.selectedPipeline.Description;
			copy.GenerateProfile = this.selectedPipeline.GenerateProfile;
			copy.InitialStation = this.selectedPipeline.InitialStation;
			copy.SetNodes(nodes);
			copy.ProfileInterval = this.selectedPipeline.ProfileInterval;

			this.SelectedPipeline = copy;
		}
		public bool CanCopyPipeline()
		{
			return selectedPipeline != null && Security.IsUser;
		}

		public ICommand LoadPipelineCommand
		{
			get
			{
				if (loadPipelineCommand == null)
				{
					loadPipelineCommand = new RelayCommand(
							param => LoadPipeline(),
							param => CanLoadPipeline()
						);
				}
				return loadPipelineCommand;
			}
		}

		/// <summary>
		/// Exceptions are caught inside because this is async void, so nothing outside can observe
		/// them.
		/// </summary>
		private async void LoadPipeline()
		{
			try
			{
				var importer = IoC.Get<IRouteImporter>();

				var filenames = ElleVo.Common.Helpers.FileHelpers.GetOpenFileNames(
						"Any Line File (*.*)|*.*|ESRI Shape Files *.shp|*.shp|RLN Files (*.rln)|*.rln",
						"Open Pipeline Files");

				if (filenames != null && filenames.Length > 0)
				{
					ImportSettings settings = null;
					IHorizontalCrs hcrs = null;

					foreach (var filename in filenames)
					{
						var firstFile = filenames.First();
						// Checks the first selected file's extension, not the current file's, to
						// choose the importer for every file.
						if (firstFile.ToLowerInvariant().EndsWith("rln"))
						{
							var pllist = PipelineImporter.RlnImportWizard(filename);
							foreach (var pl in pllist)
							{
								this.pipelineService.Add(new Pipeline(pl));
							}
						}
						else if (firstFile.ToLowerInvariant().EndsWith("shp"))
						{
							var pllist = PipelineImporter.ShpImportWizard(filename);
							foreach (var pl in pllist)
							{
								this.pipelineService.Add(new Pipeline(pl));
							}
						}
						else
						{
							IEnumerable<Route> routes;
							(routes, settings, hcrs) = await
									importer.ImportFromFileAsync(filename, "Pipeline", true, settings, hcrs);
							foreach (var route in routes)
							{
								// A failure on one route is traced and skipped; the remaining
								// routes and files still import.
								try
								{
									// number the nodes when none of them has a name
									if (route.Nodes.All(i => string.IsNullOrWhiteSpace(i.Name)))
									{
										// Numbers the nodes 1, 2, 3 in order.
										int nodeCount = 1;
										foreach (var node in route.Nodes)
										{
											node.Name = nodeCount.ToString();

											nodeCount++;
										}
									}
									this.pipelineService.Add(new Pipeline(route));
								}
								catch (Exception)
								{
									System.Diagnostics.Trace.WriteLine("Error importing " + filename);
								}
							}
						}

					}
				}
				// Selects the last listed pipeline after importing, even when nothing was chosen.
				this.SelectedPipeline = this.Pipelines.LastOrDefault();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK);
			}
		}
		private bool CanLoadPipeline()
		{
			return Security.IsUser;
		}

		public ICommand ExportRouteCommand
		{
			get
			{
				if (exportRouteCommand == null)
				{
					exportRouteCommand = new RelayCommand(
							param => ExportRoute(),
							param => CanExportRoute
						);
				}
				return exportRouteCommand;
			}
		}
		private bool CanExportRoute
		{
			get
			{
				return this.SelectedPipeline != null;
			}
		}
		private void ExportRoute()
		{
			var viewModel = new RouteExportViewModel(this.SelectedPipeline);

			var result = DialogHelper.ShowDialog(viewModel);
		}

		public bool CanExportAutoTrack()
		{
			return this.SelectedPipeline != null;
		}

		/// <summary>
		/// A Caliburn coroutine that opens the alignment dialog seeded with the current selection
		/// and the full list.
		/// </summary>
		public IEnumerable<IResult> ToAlignment()
		{
			var createAlignmentViewModel = new CreateAlignmentViewModel
			{
				SelectedPipeline = this.SelectedPipeline,
				Pipelines = this.Pipelines
			};
			yield return ElleVo.Framework.Results.Show.Dialog(createAlignmentViewModel);
		}

		public override bool IsValid()
		{
			if (!base.IsValid())
				return false;

			// Only a single-pipeline editor is validated; a multi-selection editor or no editor
			// passes.
			if (this.SelectedPipelineVM is PipelineViewModel == false)
				return true;

			return (this.SelectedPipelineVM as PipelineViewModel).IsValid();
		}

		public override void SaveChanges()
		{
			if (selectedPipelineVM != null)
			{
				selectedPipelineVM.SaveChanges();
				// The id is set before Add so the service never receives a pipeline with
				// Guid.Empty.
				if (selectedPipelineVM.Pipeline.Id == Guid.Empty)
				{
					selectedPipelineVM.Pipeline.Id = Guid.NewGuid();
					this.pipelineService.Add(selectedPipelineVM.Pipeline);
				}
			}
		}

		public override bool HasChanges()
		{
			// Reads as: an editor exists, and either its pipeline is unsaved (Guid.Empty) or the
			// editor reports changes. An unsaved new pipeline always counts as a change.
			return (this.selectedPipelineVM != null) && ((this.selectedPipelineVM.Pipeline != null) && (this.selectedPipelineVM.Pipeline.Id == Guid.Empty) || (this.selectedPipelineVM.HasChanges()));
		}

		public override void RevertChanges()
		{
			if (this.selectedPipelineVM != null)
			{
				// An unsaved pipeline is discarded by selecting the last listed pipeline instead
				// of reverting its fields.
				if (this.selectedPipelineVM.Pipeline.Id == Guid.Empty)
					this.SelectedPipeline = this.Pipelines.LastOrDefault();
				else
					this.selectedPipelineVM.RevertChanges();
			}
		}
	}
}
