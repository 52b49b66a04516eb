/*
 * Adds a read-only Config property to the IUniqueName contract.
 */
using ElleVo.Common.Interfaces;

namespace ElleVo.IO.PosMv.Models;

internal interface IHaveConfig : IUniqueName
{
    Config Config { get; }
}
