/*
 * Edits the name and seven parameters of a coordinate operation whose method is a
 * CoordinateFrameRotation, using a buffer-and-commit pattern. Revert copies the operation name and
 * the method's shifts, rotations and scale into the editable properties. CanSave compares those
 * copies with the stored values. Save writes them back. The constructor calls Revert, so the
 * buffer starts out matching the stored values. Later members use cfr without a null check, so the
 * operation's method must really be a CoordinateFrameRotation.
 */
using System.Collections.Generic;

using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Transforms;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels
{
    public class EditCoordinateFrameRotationViewModel : SaveableViewModelBase
    {
        private CoordinateOperation coordinateOperation;
        private CoordinateFrameRotation cfr;

        public EditCoordinateFrameRotationViewModel(CoordinateOperation coordinateOperation)
        {
            this.coordinateOperation = coordinateOperation;
            this.cfr = coordinateOperation.CoordOpMethod as CoordinateFrameRotation;
            this.Revert();
        }

        public List<Parameter> ParameterList
        {
            get
            {
                // The method's parameter list is rebuilt from its own properties on every read.
                // Edits held in this view model only reach those properties through Save, so the
                // list reflects the last save, not unsaved edits.
                cfr.UpdateParametersFromProperties(this.coordinateOperation.coord_op_code);
                return cfr.ParameterList;
            }
        }

        public string Name { get; set; }

        public Length Dx { get; set; }

        public Length Dy { get; set; }

        public Length Dz { get; set; }

        public Angle Rx { get; set; }

        public Angle Ry { get; set; }

        public Angle Rz { get; set; }

        public Scale Ds { get; set; }

        public override bool CanSave
        {
            get
            {
                // Values are compared exactly, lengths in metres, angles in decimal degrees and
                // scale by Value. The first difference found returns true.
                if (Name != this.coordinateOperation.coord_op_name) return true;
                if (Dx.Metres != this.cfr.Dx.Metres) return true;
                if (Dy.Metres != this.cfr.Dy.Metres) return true;
                if (Dz.Metres != this.cfr.Dz.Metres) return true;
                if (Rx.DecimalDegrees != this.cfr.Rx.DecimalDegrees)return true;
                if (Ry.DecimalDegrees != this.cfr.Ry.DecimalDegrees) return true;
                if (Rz.DecimalDegrees != this.cfr.Rz.DecimalDegrees) return true;
                if (Ds.Value != this.cfr.M.Value) return true;
                return false;
            }
        }

        public override void Save()
        {
            this.coordinateOperation.coord_op_name = Name;
            // Fresh instances are stored so that later edits through this view model's properties
            // cannot change the method before the next Save.
            cfr.Dx = Length.FromMetres(Dx.Metres);
            cfr.Dy = Length.FromMetres(Dy.Metres);
            cfr.Dz = Length.FromMetres(Dz.Metres);
            cfr.Rx = new Angle(Rx);
            cfr.Ry = new Angle(Ry);
            cfr.Rz = new Angle(Rz);
            cfr.M = new Scale(Ds.ToPpm());
        }

        public override void Revert()
        {
            this.Name = this.coordinateOperation.coord_op_name;
            // Copies go into new objects, so editing them leaves cfr unchanged until Save.
            this.Dx = Length.FromMetres(cfr.Dx.Metres);
            this.Dy = Length.FromMetres(cfr.Dy.Metres);
            this.Dz = Length.FromMetres(cfr.Dz.Metres);
            this.Rx = new Angle(cfr.Rx);
            this.Ry = new Angle(cfr.Ry);
            this.Rz = new Angle(cfr.Rz);
            this.Ds = new Scale(cfr.M.Value, ScaleUnit.Unity);
        }
    }
}
