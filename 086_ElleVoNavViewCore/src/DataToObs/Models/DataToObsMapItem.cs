/*
 * A uniquely named item with a field type, and a source kind that is Observation or Constant.
 */
using ElleVo.Common;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.DataToObs.Models {
    public interface IUniqueFieldType : IUniqueName {
        FieldType FieldType { get; }
    }

    public enum ObsPropertyMapSourceType {
        Observation,
        Constant
    }
}
