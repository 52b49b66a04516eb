/*
 * Base class for pluggable database modules; InheritedExport makes MEF export every subclass as
 * IDatabaseModule. LoadAsync stores the connection and the shell's replay flag and then runs the
 * subclass's OnLoadAsync. LoadWorkspace hands over the explorer and menu items, and Unload runs
 * OnUnload and clears all three references. The enabled state and an optional custom file location
 * are written to XML attributes alongside the module's Id and Name, and read back from them.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.DatabaseConnection.Interfaces;
using ElleVo.Framework.Services;
using ElleVo.Modules.Explorer.Models;
using ElleVo.Modules.Menu.Models;

namespace ElleVo.DatabaseConnection.Models
{
    [InheritedExport(typeof(IDatabaseModule))]
    public abstract class DatabaseModule : IDatabaseModule, IUniqueName, IXSerializable
    {
        /// <summary>
        /// Filled in by MEF composition; LoadAsync reads IsReplay from it, so a module must be
        /// composed before it is loaded.
        /// </summary>
        [Import]
        private IShell shell;
        protected IDatabaseConnection DatabaseConnection;
        protected ExplorerItem DatabaseExplorerItem;
        protected MenuItem DatabaseMenuItem;
        protected bool Replay;

        /// <summary>
        /// Modules start enabled, and FromXElement also defaults IsEnabled to true when the
        /// attribute is missing.
        /// </summary>
        protected DatabaseModule()
        {
            IsEnabled = true;
        }
        
        #region Properties

        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract string Description { get; }
        public string LoadingError { get; set; }
        protected IShell IShell
        {
            get { return shell; }
        }
        public abstract LoadModes SupportedModes { get; }

        public bool IsLoaded { get; private set; }

        public bool IsEnabled { get; set; }

        public bool UseCustomFileLocation { get; set; }
        public string CustomFileLocation { get; set; }

        /// <summary>
        /// Usable only between LoadAsync and Unload, while DatabaseConnection is set; at any other
        /// time that field is null.
        /// </summary>
        public virtual IConnectionProvider ConnectionProvider
        {
            get { return DatabaseConnection.ProjectConnectionProvider; }
        }

        public virtual bool CanUseCustomProvider
        {
            get { return false; }
        }

        #endregion Properties

        #region Events

        public event EventHandler Loaded;
        public event EventHandler Unloaded;
        public event EventHandler LoadingErrorOccurred;

        #endregion Events

        #region Public Methods

        public void NotifyLoadingError()
        {
            LoadingErrorOccurred?.Invoke(this, EventArgs.Empty);
        }

        public virtual Task OnLoadingAsync()
        {
            return Task.CompletedTask;
        }

        public async Task LoadAsync(IDatabaseConnection databaseConnection)
        {
            // The previous error is cleared even when the argument check below then throws.
            LoadingError = null;

            if (databaseConnection == null)
            {
                throw new ArgumentNullException(nameof(databaseConnection));
            }

            DatabaseConnection = databaseConnection;
            Replay = shell.IsReplay;
            await OnLoadAsync();
            // Set only after OnLoadAsync completes, so if that throws, the module stays unloaded
            // and Loaded is not raised.
            IsLoaded = true;
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        public void LoadWorkspace(ExplorerItem databaseExplorerItem, MenuItem databaseMenuItem)
        {
            if (databaseExplorerItem == null)
            {
                throw new ArgumentNullException(nameof(databaseExplorerItem));
            }

            DatabaseExplorerItem = databaseExplorerItem;
            // Only the explorer item is checked; the menu item may be null.
            DatabaseMenuItem = databaseMenuItem;
            OnLoadWorkspace();
        }

        public void Unload()
        {
            // Unloading a module that never finished loading does nothing, so OnUnload is not
            // called after a failed load.
            if (IsLoaded == false)
            {
                return;
            }

            OnUnload();

            DatabaseConnection = null;
            DatabaseExplorerItem = null;
            DatabaseMenuItem = null;
            IsLoaded = false;

            Unloaded?.Invoke(this, EventArgs.Empty);
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute(nameof(Id), Id),
                new XAttribute(nameof(Name), Name),
                new XAttribute(nameof(IsEnabled), IsEnabled)
            );

            // Written only when the location is switched on and has a non-blank path; without the
            // element, FromXElement later leaves both location properties as they are.
            if(IsCustomLocationValid())
            {
                element.Add(GetCustomLocationElement());
            }

            return element;
        }

        private bool IsCustomLocationValid()
        {
            return UseCustomFileLocation && string.IsNullOrWhiteSpace(CustomFileLocation) == false;
        }

        private XElement GetCustomLocationElement()
        {
            return new XElement("CustomLocation",
                new XAttribute("UseCustomLocation", UseCustomFileLocation),
                new XAttribute("Path", CustomFileLocation)
            );
        }

        public void FromXElement(XElement element)
        {
            // Reads only IsEnabled and the custom location; the Id and Name written by ToXElement
            // are not read back here.
            IsEnabled = element.GetAttributeValue(nameof(IsEnabled), true);
            
            var customElement = element.Element("CustomLocation");

            if (customElement != null)
            {
                ParseCustomElement(customElement);
            }
        }

        private void ParseCustomElement(XElement custom)
        {
            // When the element exists, a missing UseCustomLocation attribute reads as false.
            UseCustomFileLocation = custom.GetAttributeValue("UseCustomLocation", false);
            CustomFileLocation = custom.GetAttributeValue<string>("Path");
        }

        #endregion Public Methods

        #region Protected Methods

        protected abstract Task OnLoadAsync();

        protected abstract void OnUnload();

        protected virtual void OnLoadWorkspace()
        {
        }

        #endregion Protected Methods

    }
}
