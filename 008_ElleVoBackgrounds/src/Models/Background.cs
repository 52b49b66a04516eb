/*
 * Holds the settings shared by every map background: identity, name, file path and hash, opacity,
 * coordinate reference code and a row version used by network sync. A background is built either
 * from a file on disk or from saved XML, which may use attributes or child elements, and
 * ToXElement writes it back. ConfigChanged is raised on the UI dispatcher, while FileChanged
 * carries file and layer changes on the caller's thread; exceptions from listeners are swallowed
 * in both cases.
 */
using System;
using System.IO;
using System.Xml.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;

namespace ElleVo.Backgrounds.Models
{
    public abstract class Background : IUniqueName, IConfigChanged
    {
        #region Private Data Members

        private string fileName;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Requires an existing file. A new background gets a fresh Id, the file's hash as its
        /// signature, the file name without extension as its Name, full opacity and the working CRS
        /// code; the empty RowVersion makes it start out IsUpdated.
        /// </summary>
        protected Background(string fileName)
        {
            if (!File.Exists(fileName))
                throw new ArgumentException("File does not exist");

            Id = Guid.NewGuid();
            FileName = fileName;
            FileSignature = FileHelpers.GetFileHash(fileName);
            Name = Path.GetFileNameWithoutExtension(fileName);
            Description = string.Empty;
            Opacity = 1.0;
            RowVersion = string.Empty;
            CrsCode = Geodesy.Instance.Working.CrsCode;
        }

        /// <summary>
        /// The Id attribute is required; the Guid cast throws when it is missing.
        /// </summary>
        protected Background(XElement element)
        {
            Id = (Guid)element.Attribute("Id");
            RowVersion = element.GetAttributeValue("RowVersion", string.Empty);
            
            // Two layouts are read: a Name attribute selects the attribute form, otherwise values
            // come from child elements as ToXElement writes them; FileSignature is read only from
            // the element form.
            if (element.HasAttribute("Name"))
            {
                Name = element.GetAttributeValue("Name", Name);
                Description = element.GetAttributeValue("Description", Description);
                FileName = element.GetAttributeValue("FileName", FileName);
                Opacity = element.GetAttributeValue("Opacity", 1.0);
                CrsCode = element.GetAttributeValue("CrsCode", Geodesy.Instance.Working.CrsCode);
            }
            else
            {
                Name = element.GetElementValue("Name", Name);
                Description = element.GetElementValue("Description", Description);
                FileName = element.GetElementValue("FileName", FileName);
                FileSignature = element.GetElementValue("FileSignature", FileSignature);
                Opacity = element.GetElementValue("Opacity", 1.0);
                CrsCode = element.GetElementValue("CrsCode", Geodesy.Instance.Working.CrsCode);
            }
        }

        #endregion
        #region Public Properties

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string FileName
        {
            get => fileName;
            // Every assigned path is stored relative to Environment.CurrentDirectory at the time
            // of setting, so later file checks depend on the working directory.
            set => fileName = FileHelpers.RelativePathTo(Environment.CurrentDirectory, value);
        }

        public string FileSignature { get; set; }

        public double Opacity { get; set; }
        
        public bool IsFileLoaded { get; set; }

        public int CrsCode { get; set; }

        public string RowVersion { get; set; }
        
        /// <summary>
        /// True while RowVersion is empty, as for a new background or after the file hash changed;
        /// setting true clears RowVersion and setting false does nothing. The sync service sets
        /// RowVersion after an update from the server.
        /// </summary>
        public bool IsUpdated
        {
            get => string.IsNullOrEmpty(this.RowVersion);
            set
            {
                if (value)
                {
                    RowVersion = string.Empty;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies settings but not Id, RowVersion or IsFileLoaded, so the target keeps its identity
        /// and sync state.
        /// </summary>
        public virtual void AssignFrom(Background other)
        {
            Name = other.Name;
            Description = other.Description;
            FileName = other.FileName;
            FileSignature = other.FileSignature;
            Opacity = other.Opacity;
            CrsCode = other.CrsCode;
        }

        /// <summary>
        /// Id, Type and RowVersion go into attributes and everything else into child elements; Type
        /// holds the short class name, which BackgroundFactory matches.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Id", Id),
                new XAttribute("Type", this.GetType().Name),
                new XAttribute("RowVersion", this.RowVersion),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("FileName", FileName),
                new XElement("FileSignature", FileSignature),
                new XElement("Opacity", Opacity),
                new XElement("CrsCode", CrsCode)
            );
            return element;
        }
        #endregion
        #region IConfigChanged Implementation

        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Handlers run through the UI dispatcher without blocking the caller, and any exception
        /// they throw is ignored.
        /// </summary>
        public void NotifyConfigChanged()
        {
            // If configuration changed then the background file needs to be resaved
            System.Windows.Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                var handler = ConfigChanged;
                if (handler != null)
                {
                    try
                    {
                        handler.Invoke(this, EventArgs.Empty);
                    }
                    catch
                    {
                    }
                }
            });
        }

        public event EventHandler<EventArgs> FileChanged;

        /// <summary>
        /// Handle layer added event from AcGL.
        /// </summary>
        /// <param name="layer">Data contract of exported layer.</param>
        public void NotifyLayerAdded(CadLayer layer)
        {
            // Handlers run synchronously on the calling thread, and exceptions from them are
            // ignored.
            var handler = FileChanged;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, new LayerAddedEventArgs(layer));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Handle all layers removed event from AcGL.
        /// </summary>
        public void NotifyLayersCleared()
        {
            var handler = FileChanged;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, new LayersClearedEventArgs());
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Raises FileChanged with empty args, unlike the layer-added and layers-cleared
        /// notifications.
        /// </summary>
        public void NotifyFileChanged()
        {
            var handler = FileChanged;
            if (handler != null)
            {
                try
                {
                    handler.Invoke(this, EventArgs.Empty);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Each subclass loads its file content here.
        /// </summary>
        public abstract void LoadFile();

        #endregion
    }
}
