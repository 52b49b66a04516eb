/*
 * A MEF-exported context menu view model for structures tools. Both constructors call
 * InitializeMenu, which adds no items. The measurement point members return fixed answers: adding
 * does nothing, adding is always allowed, no points are reported and the list is null. Dispose
 * clears the menu before the base disposes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Media.Media3D;

using ElleVo.Common.Interfaces;
using ElleVo.Maps3D.Tools.ViewModels;
using ElleVo.Modules.Menu.Models;

namespace ElleVo.SubseaStructures.ViewModels
{
    [Export(typeof(IContextMenu))]
    public class StructuresContextMenuViewModel : ContextMenuViewModel
    {
        #region Fields

        StructuresTools structuresTool;

        #endregion

        #region Constructors

        public StructuresContextMenuViewModel(StructuresTools tool)
        {
            structuresTool = tool;
            InitializeMenu();
        }

        #endregion

        /// <summary>
        /// MEF uses this parameterless constructor because the other one has no
        /// ImportingConstructor attribute. Instances created this way have a null structuresTool.
        /// </summary>
        public StructuresContextMenuViewModel() 
        {
            InitializeMenu();
        }
        public override void InitializeMenu() { }
        public void AddMeasurementPoint(object o) {  }
        public bool CanAddMeasurementPoint() { return true; }
        public bool HasMeasurementPoints() { return false; }        
        public IList<Tuple<Guid, string, Point3D>> GetMeasurementPoints(object o) { return null; }
        public override void Dispose()
        {
            this.Clear();
            base.Dispose();          
        }
    }
}
