/*
 * Exposes the names of new item types and a predicate that returns true for each beacon to be
 * selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;

namespace ElleVo.Acoustics.ViewModels
{
    public interface IBeaconSelector
    {
        IEnumerable<string> NewItemTypes { get; }

        Func<Models.Beacon,bool> BeaconSelector { get;}
    }
}
