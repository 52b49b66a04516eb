/*
 * Context menu for the 3D objects under the mouse. The caller sets Objects and then calls
 * InitializeMenu, which adds one item per object, named after its control, with a metadata entry
 * for objects that support metadata. AddSubmenu loads each object's context tool with the map, the
 * object and this menu, then appends that tool's items. AnimatePath starts a route animation on
 * the same map.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Common.ViewModel;

using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel.Composition;
using Caliburn.Micro;

using ElleVo.Documents.Models;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.Common.Interfaces;
using ElleVo.Framework.Results;
using ElleVo.Common.Services;
using HelixToolkit.Wpf;
using ElleVo.Modules.Menu.Models;
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;
using ElleVo.Maps3D.Models;

namespace ElleVo.Maps3D.Tools.ViewModels
{
    /// <summary>
    /// Selection context menu for 3D Object clicked by user.
    /// </summary>
    [Export(typeof(IContextMenu))]
    public class SelectionContextMenuViewModel : ContextMenuViewModel
    {
        /// <summary>
        /// The map is passed into each context tool's Load and into new route animations.
        /// </summary>
        Map3D map3D = null;
        
        public SelectionContextMenuViewModel(Map3D map3d) : base()
        {
            this.map3D = map3d;
            // Objects is still null at this point, so the menu starts empty until InitializeMenu
            // is called again after Objects is set.
            InitializeMenu();
        }

        /// <summary>
        /// Collection of control/bounding box pairs at mouse position
        /// </summary>
        public IList<Tuple<LodControlBase, BoundingBoxVisual3D>> Objects { get; set; }

        public override void InitializeMenu()
        {
            // Clearing first lets the menu be rebuilt for each new set of hit objects without
            // stale entries.
            Clear();

            //Build menu items based on objects
            if (this.Objects != null)
            {
                foreach (Tuple<LodControlBase, BoundingBoxVisual3D> item in Objects)
                {
                    MenuItem thisMenuItem = new MenuItem(item.Item1.DisplayName);

                    if (item.Item1.Object is ISupportsMetadata)
                    {
                        // The dictionary is read once, here, and carried as the menu item's
                        // parameter, so DisplayMetadata shows what it held when the menu was
                        // built.
                        Dictionary<string, string> metadata = (item.Item1.Object as ISupportsMetadata).Metadata;
                        thisMenuItem.Add(new MenuItemBase[]
                        {
                            new MenuItem<object>("Metadata", DisplayMetadata, CanDisplayMetadata, metadata),
                        }
                        );

                    }

                    if (item.Item1.Object is IDocumentsProvider)
                    {
                        Guid id = item.Item1.Id;
                    }

                    // Tool entries come after the metadata entry, under the same item.
                    AddSubmenu(thisMenuItem, item.Item1);
                    this.Add(new MenuItemBase[]
                    {
                        thisMenuItem
                    });

                }
            }
        }

        public void AddSubmenu(MenuItem thisMenu, LodControlBase model)
        {
            //Build submenu
            if (model != null && model.Object != null)
            {
                dynamic item = model.Object;
                // Only objects that implement ISupportsContextMenu get tool entries; other objects
                // keep just their name and, if any, the metadata entry.
                if (item is ISupportsContextMenu)
                {
                    // The tool must be a Tool: otherwise the as-cast gives null and the Load call
                    // below throws NullReferenceException.
                    ITool tool = (item as ISupportsContextMenu).GetContextTool;

                    //Assign commonly used objects before loading.
                    (tool as Tool).Load(map3D, model.Object, this);

                    // With a null menu the tool is still loaded, but none of its items are added.
                    if (thisMenu != null)
                    {
                        foreach (MenuItemBase menuItem in (tool as Tool).ContextMenu)
                        {
                            thisMenu.Add(new MenuItemBase[]
                            {
                                menuItem
                            }
                            );
                        }
                    }
                }
            }
        }

        private IEnumerable<IResult> DisplayMetadata(object o)
        {
            // A parameter that is not a string dictionary opens nothing and still returns an empty
            // result list.
            Dictionary<string, string> metadata = o as Dictionary<string, string>;
            if (metadata != null)
            {
                Coroutine.ExecuteAsync(new List<IResult>()
                {
                    Show.Screen<GenericMetadataViewModel>(new GenericMetadataViewModel(metadata))
                }.GetEnumerator());
            }

            return new List<IResult>();
        }

        public bool CanDisplayMetadata(object o)
        {
            return true;
        }

        /// <summary>
        /// Launch/open a file
        /// Could be called from a delegate to document service.
        /// </summary>
        private IEnumerable<IResult> Launch(String file)
        {
            if (!String.IsNullOrEmpty(file))
            {
                IDocumentService documentservice = IoC.Get<IDocumentService>();
            }

            return new List<IResult>();
        }

        public bool CanLaunch(String s)
        {
            return true;
        }

        /// <summary>
        /// This launches the path animation t move around a 3d geomap.
        /// </summary>
        public void AnimatePath(Guid id)
        {
            // Each call builds a new RouteAnimate for this map, so separate calls do not share
            // animation state.
            RouteAnimate routeAnimate = new RouteAnimate(map3D);
            routeAnimate.AnimatePath(id);
        }

        public override void Dispose()
        {
            Clear();
            // Runs after the items are cleared; the base Dispose is an empty hook.
            base.Dispose();
        }
    }
}
