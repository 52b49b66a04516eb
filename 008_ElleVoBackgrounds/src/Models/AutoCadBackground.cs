/*
 * Represents a CAD drawing used as a map background. It keeps the layers read from the DWG file
 * apart from the saved per-layer overrides, which are written to the background's XML. LoadFile
 * calls LoadDwg, which checks the file hash, clears the current layers and starts an asynchronous
 * loader. Each loaded layer is posted to the UI dispatcher, where it gets an Id, takes on any
 * saved override, is stored and is announced through FileChanged. ToXElement writes only the
 * override list, so changes to layers reach the saved XML through SyncLayerConfig.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Cad;
using ElleVo.Common.Helpers;
using ElleVo.Common.Extensions;
using ElleVo.Backgrounds.LocalizedResources;
using ElleVo.Framework;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;

namespace ElleVo.Backgrounds.Models
{
    public class AutoCadBackground: Background
    {
        #region Private Data Members

        /// <summary>
        /// Layers read from the currently loaded DWG file; cleared by UnloadDwg and filled one at a
        /// time by AddDwgLayer on the UI dispatcher.
        /// </summary>
        private List<CadLayer> cadLayers = new List<CadLayer>();
        
        /// <summary>
        /// Saved per-layer overrides of color, opacity and visibility, matched to loaded layers by
        /// Id; this list, not cadLayers, is what ToXElement writes and the XML constructor reads.
        /// </summary>
        private List<CadLayer> layerConfigs = new List<CadLayer>();

        #endregion
        #region Public Constructors

        public AutoCadBackground(string fileName)
            : base(fileName)
        {
        }

        /// <summary>
        /// Restores the base settings and then the saved overrides from the optional Layers child;
        /// no layers are loaded until LoadFile or LoadDwg runs.
        /// </summary>
        public AutoCadBackground(XElement element)
            :base(element)
        {
            LayersFromXElement(element.Element("Layers"));
        }

        #endregion
        #region Public Properties

        public IEnumerable<CadLayer> CadLayers  => cadLayers;

        public IEnumerable<CadLayer> LayerConfigs  => layerConfigs;

        #endregion
        #region Public Methods

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            // The Layers child is added only when overrides exist, so a background with none
            // writes the same XML as the base class.
            var layersElement = LayersToXElement("Layers");
            if (layersElement != null)
            {
                element.Add(layersElement);
            }
            return element;
        }

        #endregion
        #region Private Methods

        private XElement LayersToXElement(XName name)
        {
            var layers = this.layerConfigs;
            if (layers.Any())
            {
                var element = new XElement(name);
                foreach (var layer in layers)
                {
                    element.Add(layer.ToXElement("Layer"));
                }
                return element;
            }
            return null;
        }

        private void LayersFromXElement(XElement element)
        {
            layerConfigs.Clear();
            if (element != null)
            {
                foreach (var layerElement in element.Elements("Layer"))
                {
                    layerConfigs.Add(new CadLayer(layerElement));
                }
            }

            // Overrides only matter for layers already loaded; applying them is deferred to the UI
            // dispatcher at Background priority.
            if (cadLayers.Any())
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    ApplyLayerConfig();
                }));
            }
        }

        public override void AssignFrom(Background other)
        {
            base.AssignFrom(other);
            
            if (other is AutoCadBackground autoCad)
            {
                // A new list is made so that later changes to this list leave the other
                // background's list alone; the copied overrides are applied at once to any loaded
                // layers.
                layerConfigs = new List<CadLayer>(autoCad.LayerConfigs);
                ApplyLayerConfig();
            }
        }

        /// <summary>
        /// Replaces the overrides with the loaded layers whose ChangedFromDefault is set; if none
        /// changed, ToXElement writes no Layers element.
        /// </summary>
        internal void SyncLayerConfig()
        {
            layerConfigs.Clear();
            layerConfigs.AddRange(CadLayers.Where(i => i.ChangedFromDefault));
        }

        /// <summary>
        /// Load the AcGL Dwg file.
        /// </summary>
        public bool LoadDwg(Action<bool> OnComplete)
        {
            // An already loaded file returns true without calling OnComplete.
            if(IsFileLoaded)
                return true;

            var result = false;

            // Compare known to the current file 
            if (File.Exists(FileName))
            {
                var fileHash =  FileHelpers.GetFileHash(FileName);
                // A hash that differs from the saved signature means the file changed on disk: the
                // new hash is kept, and IsUpdated clears RowVersion so the background counts as
                // changed for network sync.
                if (fileHash != FileSignature)
                {
                    FileSignature = fileHash;
                    IsUpdated = true;
                    NotifyConfigChanged();
                }
                // Old layers are dropped first so the reload does not add them twice.
                UnloadDwg();

                var factory = IoC.Get<ICadFileLoaderFactory>();
                if (factory != null)
                {
                    var loader = factory.Create(FileName, true);
                    // Layers arrive through OnLayerEntitiesLoaded as the loader reads them; the
                    // completion callback closes the loader, marks the file loaded and reports
                    // true.
                    loader.LoadAllLayers(OnLayerEntitiesLoaded,  (bool b) =>
                    {
                        loader.Close();
                        IsFileLoaded = true;
                        OnComplete.Invoke(true);
                    });

                    // True means loading has started, not that it has finished; a missing file or
                    // no loader factory returns false, which LoadFile turns into a warning.
                    result = true;
                }
                else
                {
                    IsFileLoaded = false;
                    NotifyConfigChanged();
                }
            }

            return result;
        }

        /// <summary>
        /// Loader callbacks are posted to the UI dispatcher, so cadLayers and the FileChanged
        /// listeners are only touched there; if there is no current application, the layer is
        /// dropped.
        /// </summary>
        private void OnLayerEntitiesLoaded(CadLayer exportLayer)
        {
            // Post this back to the UI dispatcher task
            Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(()=>
            {
                // Add background layer
                AddDwgLayer(exportLayer);
            }));
        }

        /// <summary>
        /// Add each Dwg Layer to the map.
        /// </summary>
        /// <param name="acLayer">An export layer</param>
        private void AddDwgLayer(CadLayer acLayer)
        {
            if (acLayer == null || acLayer.Entities?.Count == 0)
                return;

            try
            {
                // The loaded opacity and color are recorded as defaults before any saved override
                // replaces them.
                acLayer.Visibility = acLayer.DefaultVisibility;
                acLayer.DefaultOpacity = acLayer.Opacity;
                acLayer.DefaultColor = acLayer.Color;
                // The Id is derived from the background Id and the layer name, and saved overrides
                // are matched on this Id.
                acLayer.Id = GuidUtility.Create(this.Id, acLayer.Name);

                // Apply overrides from saved configuration
                var existingLayer = layerConfigs.FirstOrDefault(s => s.Id == acLayer.Id);
                if (existingLayer != null)
                {
                    acLayer.Color = existingLayer.Color;
                    acLayer.Opacity = existingLayer.Opacity;
                    acLayer.Visibility = existingLayer.Visibility;
                }

                // Add to collection after updating visibility based on config
                cadLayers.Add(acLayer);
                NotifyLayerAdded(acLayer);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"{e}");
            }
        }

        /// <summary>
        /// Unload the AutoCad Dwg file.
        /// </summary>
        public void UnloadDwg()
        {
            try
            {
                // Clear collection
                cadLayers.Clear();
                NotifyLayersCleared();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Apply the saved layer configuration
        /// </summary>
        private void ApplyLayerConfig()
        {
            try
            {
                // Iterates a snapshot of the loaded layers: a layer with a saved override takes
                // its color, opacity and visibility, any other is Reset, and errors are ignored.
                foreach (var layer in this.cadLayers.ToList())
                {
                    // Apply configuration saved with project (or use defaults)
                    var cfg = layerConfigs.FirstOrDefault(i => i.Id == layer.Id);
                    if (cfg != null)
                    {
                        layer.Color = cfg.Color;
                        layer.Opacity = cfg.Opacity;
                        layer.Visibility = cfg.Visibility;
                    }
                    else
                    {
                        layer.Reset();
                    }
                }
            }
            catch
            {
            }
        }

        public override void LoadFile()
        {
            try
            {
                // The completion callback does nothing; a false result means loading could not
                // start.
                if(!LoadDwg((o)=>
                {
                    // Don't do anything
                }))
                {
                    // A named file that does not exist gets a file-not-found message; any other
                    // failure, such as a missing loader factory, gets the general load message.
                    var mlgMsgBoxContent = (FileName != null && !File.Exists(FileName)) ? 
                        $"File not found: {FileName}" :
                        $"Could not load the background file {FileName}. Please ensure RealDWG 2024 is installed.";

                    MessageBox.Show(mlgMsgBoxContent, Strings.ErrorLoadingMapCaption, MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion
    }
}
