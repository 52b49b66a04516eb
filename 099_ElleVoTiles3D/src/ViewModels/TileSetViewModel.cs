/*
 * Edits the settings of one tile set in a dialog with OK and Cancel buttons. Each edit goes into a
 * working copy (`local`) made from the model's config. The model is left alone until `SaveChanges`
 * gives it a new config built from that copy. `HasChanges` compares the copy with the model's
 * config. `RevertChanges` and `UpdateModel` rebuild the copy, which throws away any edits that
 * were not saved. The coordinate-system and grid properties are read-only and read straight from
 * the model's `Info`.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Framework;

namespace ElleVo.Tiles3D.ViewModels
{
    internal class TileSetViewModel : SaveableScreen
    {
        /// <summary>
        /// The tile set being edited; `UpdateModel` can replace it after construction.
        /// </summary>
        private TileSet model;
       
        /// <summary>
        /// The working config that every editable property reads and writes; nothing reaches the
        /// model until `SaveChanges`.
        /// </summary>
        private TileSetConfig local;

        public TileSetViewModel(TileSet model, IEnumerable<ColorMapConfig> availableColorMaps)
            : base(DialogButtons.OKCancel)
        {
            // This is a snapshot of (Id, Name) pairs taken once; color maps added to the source
            // later do not appear in it.
            AvailableColorMaps = new ObservableCollection<Tuple<Guid, string>>(
                availableColorMaps.Select(i => Tuple.Create(i.Id, i.Name))
            );

            this.model = model;
            local = new TileSetConfig(model.Config);

            
        }

        /// <summary>
        /// Swaps in a newer model and rebuilds `local` from it, so any edits not yet saved are
        /// dropped.
        /// </summary>
        public void UpdateModel(TileSet model)
        {
            this.model = model;
            RevertChanges();
        }


        public Guid Id
        {
            get { return model.Config.Id; }
        }

        
        public TileSet Model
        {
            get { return model; }
        }

        public string Name
        {
            get { return local.Name; }
            set
            {
                local.Name = value;
                NotifyOfPropertyChange(nameof(Name));
            }
        }

        public string Description
        {
            get { return local.Description; }
            set
            {
                local.Description = value;
                NotifyOfPropertyChange(nameof(Description));
            }
        }

        public string InfoPath
        {
            get { return local.InfoPath; }
            set
            {
                local.InfoPath = value;
                NotifyOfPropertyChange(nameof(InfoPath));
            }
        }

        public string CrsName
        {
            get { return model.Info.OutputCrsName; }
        }

        public int CrsCode
        {
            get { return model.Info.OutputCrsId; }
        }

        public string CrsDisplayName
        {
            // Joins the name and code, so a name of "A" with code 7 shows as "A (7)".
            get { return $"{CrsName} ({CrsCode})"; }
        }


        public string VerticalCrsName
        {
            get { return model.Info.VerticalCrsName; }
        }

        public int VerticalCrsCode
        {
            get { return model.Info.VerticalCrsId; }
        }

        public string NumPoints
        {
            // A 120 by 80 input grid reads "X: 120 Y:80"; note the missing space after "Y:".
            get { return $"X: {model.Info.InputGridNumberOfPointsX} Y:{model.Info.InputGridNumberOfPointsY}"; }
        }

        public int Priority
        {
            get { return local.Priority; }
            set
            {
                local.Priority = value;
                NotifyOfPropertyChange(nameof(Priority));
            }
        }

        public bool Enabled
        {
            get { return local.Enabled; }
            set
            {
                local.Enabled = value;
                NotifyOfPropertyChange(nameof(Enabled));
            }
        }

        public bool Display
        {
            get { return local.Display; }
            set
            {
                local.Display = value;
                NotifyOfPropertyChange(nameof(Display));
            }
        }

        public string VerticalCrsDisplayName
        {
            get { return $"{VerticalCrsName} ({VerticalCrsCode})"; }
        }

        public ObservableCollection<Tuple<Guid, String>> AvailableColorMaps { get; }


        /// <summary>
        /// This holds the Id part of one `AvailableColorMaps` tuple, so a binding can pick an item
        /// by its Id.
        /// </summary>
        public Guid SelectedColorMapId
        {
            get { return local.ColorMap; }
            set
            {
                local.ColorMap = value;
                NotifyOfPropertyChange(nameof(SelectedColorMapId));
            }
        }


        public override bool HasChanges()
        {
            // This relies on `TileSetConfig.Equals`. Editing a value and then setting it back
            // counts as no change only if `Equals` compares field values.
            return !local.Equals(model.Config);
        }

        public override void SaveChanges()
        {
            // The model gets its own new instance, so later edits to `local` go into a different
            // object from the one just saved.
            model.UpdateConfig(new TileSetConfig(local));
        }

        public override void RevertChanges()
        {
            local = new TileSetConfig(model.Config);
            // `Refresh` raises change notification for every property, because each getter now
            // reads from a replaced `local`.
            Refresh();
        }
    }
}
