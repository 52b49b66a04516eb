/*
 * Flag set of coordinate reference system groups; each value is a distinct power of two, so groups
 * combine with bitwise OR, e.g. Geographic2D | Projected = 3.
 */
using System;

using Caliburn.Micro;


using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Models;
using System.ComponentModel.Composition;

namespace ElleVo.Geodetics.ViewModels
{
    [Flags]
    public enum CrsGroupsTypes
    {
        None = 0,
        Geographic2D = 1,
        Projected = 2,
        Geocentric = 4,
        Vertical = 8
    }
}
