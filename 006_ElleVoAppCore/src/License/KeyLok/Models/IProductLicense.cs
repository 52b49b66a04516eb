/*
 * A named license that fills itself by reading registers through IDongleApi.
 */
using System.ComponentModel;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    internal interface IProductLicense
    {
        string Name { get; }

        void ReadRegisters(IDongleApi dongleApi);
    }
}
