/*
 * Context menu for the measurement tool. It offers a report entry, enabled only once the
 * measurement is complete, and adds the tool's own menu items bound to the measured points. The
 * report view model is kept in a static field so that Update can refresh an open report and
 * Dispose can close it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using ElleVo.Documents.Models;
using ElleVo.Framework.Services;
using ElleVo.Modules.Menu.ViewModels;
using Caliburn.Micro;
using ElleVo.Common.Interfaces;

using ElleVo.Framework.Results;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Modules.Menu.Models;
using ElleVo.Common.Coordinates;

namespace ElleVo.Maps3D.Tools.ViewModels
{
    [Export(typeof(IContextMenu))]
    public class MeasurementContextMenuViewModel : ContextMenuViewModel, IDisposable
    {
        MeasurementTool measurementTool = null;
        /// <summary>
        /// Static, so every instance shares it: the last report opened by any instance is the one
        /// that Update refreshes and Dispose closes.
        /// </summary>
        static MeasurementViewModel vm = null;

        public MeasurementContextMenuViewModel(MeasurementTool measurementTool) : base()
        {
            this.measurementTool = measurementTool;
            InitializeMenu();
        }

        public override void InitializeMenu()
        {
            // Clearing first keeps repeated calls from duplicating the entries.
            Clear();
            this.Add(new MenuItemBase[]
            {
                new MenuItem("Measurement Report", OpenMeasurementReport, CanOpenReport),                    
            }
            );

            // The foreach casts each entry of MenuItems to MenuItem<IEnumerable<Projected3D>>; an
            // entry of any other type throws InvalidCastException here.
            foreach(MenuItem<IEnumerable<Projected3D>>item in measurementTool.MenuItems)
            {
                // The points are bound when the menu is built, so items pick up later points only
                // after InitializeMenu runs again.
                item.SetParameter(measurementTool.Points);
                this.Add(new MenuItemBase[] { item });
            }
        }

        public IEnumerable<IResult> OpenMeasurementReport()
        {
            vm = new MeasurementViewModel(measurementTool);
            // Shows the report asynchronously outside the menu's own coroutine. The empty list
            // returned below leaves the caller no further results to run.
            Coroutine.ExecuteAsync(new List<IResult>()
            {
                Show.Screen<MeasurementViewModel>(vm)
            }.GetEnumerator());

            return new List<IResult>();
        }

        public bool CanOpenReport()
        {
            return measurementTool.MeasurementState == MeasurementTool.State.Complete;
        }

        public void DrawAllLines(object o)
        {
            measurementTool.SetDrawAllLines();
        }

        public bool CanDraw()
        {
            return measurementTool.MeasurementState == MeasurementTool.State.Complete;
        }

        public void Update()
        {
            // Nothing to refresh until a report has been opened; after Dispose the field is null
            // again.
            if(vm != null)
            {
                vm.Update();
            }
        }

        public override void Dispose()
        {
            Clear();

            if(vm != null)
            {
                vm.TryClose();
            }

            vm = null;
        }
    }
}
