/*
 * The control side reports whether a fix can be taken and is told when one is. The manager adds
 * data access, a loaded flag and event, and the list of fixes. Fixes are added by name and key
 * chord, removed, and renamed asynchronously from an updated session, with a fix-taken event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ElleVo.DataArchive.DataModels;

namespace ElleVo.DataArchive.QuickFix.Models
{
  internal interface IQuickFixControl
  {
    bool CanTakeFix { get; }
    void NotifyFixTaken();
  }

  internal interface IQuickFixManager : IDataManager, IQuickFixControl
  {
     event EventHandler LoadedEvent;
     bool Loaded { get; }
     IEnumerable<QuickFix> QuickFixes { get; }
     void Remove(QuickFix quickFix);
     QuickFix AddQuickFix(string name, Key key, ModifierKeys modifierKeys);
     Task UpdateQuickFixNameAsync(Session updatedSession);
     event EventHandler<EventArgs> FixTaken;
  }
}
