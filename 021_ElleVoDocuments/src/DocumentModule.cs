/*
 * Plugs the documents feature into the host as a MEF-exported module. Each load and unload
 * lifecycle step goes to the base class first and is then forwarded to the imported document
 * service. Initialize adds three ribbon buttons, and each button's lazily created command opens a
 * modal dialog. All three dialogs receive the same service instance, so they read and write
 * through one place.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Documents.Models;
using ElleVo.Documents.ViewModels;
using ElleVo.Framework;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.Framework.LocalizedResources;

namespace ElleVo.Documents
{
	[Export(typeof(IModule)), ModuleMetadata(150)]
	public class DocumentModule : ModuleBase
    {
        /// <summary>
        /// Filled in by MEF composition. The lifecycle overrides and dialog actions use it without
        /// a null check, so they depend on this import having been satisfied.
        /// </summary>
        [Import]
        private IDocumentService documentService = null;

        /// <summary>
        /// Backing fields for the command properties below; each is created on first read and then
        /// reused.
        /// </summary>
        RelayCommand projectDocumentsCommand;
        RelayCommand allDocumentsCommand;
        RelayCommand tagsCommand;

        private DocumentModule()
        {
        }

        public override void Load()
        {
            base.Load();
            documentService.Load();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // This passes the loaded notification on to the service once loading has finished.
            documentService.OnLoaded();
        }

        /// <summary>
        /// Unload mirrors Load: the base runs first and the service is told afterwards, the same
        /// order OnUnloaded uses below.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            documentService.Unload();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            documentService.OnUnloaded();
        }

        public override void Initialize()
        {
            // Without a ribbon no buttons are added here, though the command properties still work
            // if read elsewhere.
            if (Ribbon != null)
            {
                // One icon image is created and shared by all three buttons.
                var smallImage = new IconFile().GetImageSource();

                // Buttons go into the group named Documents under the localized View label, while
                // the button labels themselves are literal strings.
                var group = Ribbon.FindOrCreateGroup(Strings.View, "Documents", 0);

                group.ControlDataCollection.Add(new ButtonData()
                {
                    Label = "Project Documents",
                    Command = ProjectDocumentsCommand,
                    SmallImageSource = smallImage,
                    KeyTip = "D",
                });
                group.ControlDataCollection.Add(new ButtonData()
                {
                    Label = "All Documents",
                    Command = AllDocumentsCommand,
                    SmallImageSource = smallImage,
                    KeyTip = "D",
                });
                group.ControlDataCollection.Add(new ButtonData()
                {
                    Label = "Manage Tags",
                    Command = TagsCommand,
                    SmallImageSource = smallImage,
                    KeyTip = "T",
                });
            }
        }

        /// <summary>
        /// Fixed identifier for the project-wide document owner. Each access builds a new Guid from
        /// the same text, so every project dialog refers to the same owner.
        /// </summary>
        static Guid generalDocumentsGuid => new Guid("0E0AEDD4-C026-4B15-A95E-EF5B35C7294D");
        #region Commands
        public ICommand ProjectDocumentsCommand
		{
			get
			{
                // Created once on first read, so the ribbon and any later binding share one
                // command object.
                if (projectDocumentsCommand == null)
                    projectDocumentsCommand = new RelayCommand(param => this.ProjectDocuments(), param => this.CanOpenProjectDocuments());

                return projectDocumentsCommand;
			}
        }

        private void ProjectDocuments()
        {
            // Opens the per-object documents dialog for the project-level owner, pairing the fixed
            // Guid with a name and description, and passes "Project" as the last argument.
            DialogHelper.ShowDialog(new ObjectDocumentsViewModel(documentService, new UniqueName(generalDocumentsGuid, "ProjectDocuments", "General documents related to the project"), "Project"));
        }
        /// <summary>
        /// Always enabled; RelayCommand calls this as its can-execute predicate.
        /// </summary>
        public bool CanOpenProjectDocuments()
        {
            return true;
        }

        public ICommand AllDocumentsCommand
        {
            get
            {
                if (allDocumentsCommand == null)
                    allDocumentsCommand = new RelayCommand(param => this.AllDocuments(), param => this.CanOpenAllDocuments());

                return allDocumentsCommand;
            }
        }
        private void AllDocuments()
        {
            // Shows every document reference from the service, not filtered to one object.
            DialogHelper.ShowDialog(new DocumentsViewModel(documentService));
        }

        public bool CanOpenAllDocuments()
        {
            return true;
        }

        public ICommand TagsCommand
        {
            get
            {
                if (tagsCommand == null)
                    tagsCommand = new RelayCommand(param => this.Tags(), param => this.CanOpenTags());

                return tagsCommand;
            }
        }

        private void Tags()
        {
            // The tag management dialog is backed by the same service as the document dialogs.
            DialogHelper.ShowDialog(new TagsViewModel(documentService));
        }

        public bool CanOpenTags()
        {
            return true;
        }
        #endregion
    }
    }
