/*
 * Wraps one IDtm for display in a selection list, showing its Name; Create serves as a method
 * group for Select.
 */
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.DTM;

namespace ElleVo.Tiles3D.ViewModels
{
    internal class DtmViewModel : BindableObject
    {
        public static DtmViewModel Create(IDtm dtm) =>
            new (dtm);

        public DtmViewModel(IDtm dtm)
        {
            this.Dtm = dtm;
        }

        public IDtm Dtm { get; }

        public string DisplayName => Dtm.Name;
    }

}
