/*
 * Stands for "no field selected": a fixed field type with Guid.Empty as its Id, the name "None"
 * and the type fldtNone.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.DataToObs.Models;

namespace ElleVo.NavViewCore.DataToObs.ViewModels
{
    public class NoneField : IUniqueFieldType
    {
        public Guid Id => Guid.Empty;
        public string Name => "None";
        public string Description => "No Field Selected";
        public FieldType FieldType => FieldType.fldtNone;
    }
}
