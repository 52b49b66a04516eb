/*
 * Observable fix state keyed by int that pushes read-only lists, with a last-modified UTC time and
 * a refresh trigger.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.DataArchive.QuickFix.Models
{
  internal interface IQuickFixState : IObservable<IReadOnlyList<FixDataDto>>
  {
    IReadOnlyDictionary<int, FixDataDto> Fixes { get; }
    DateTimeOffset DataLastModifiedUtc { get; }
    void TriggerRefresh();
  }
}
