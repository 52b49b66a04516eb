/*
 * Pairs a crane sheave with an optional RealtimeHook built on that sheave's hook.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Cranes.Models;
using System;

namespace ElleVo.Cranes.ViewModels
{
  internal class SheaveHook
  {
    /// <summary>
    /// Creates a new sheave with a fresh Guid and adds a RealtimeHook around that sheave's
    /// CraneHook only when isRealtime is true.
    /// </summary>
    public SheaveHook(bool isRealtime = false)
    {
      this.CraneSheave = new CraneSheave(Guid.NewGuid());
      this.RealtimeHook = isRealtime ? new RealtimeHook(this.CraneSheave.CraneHook) : null;
    }

    public SheaveHook(CraneSheave craneSheave, RealtimeHook realtimeHook)
    {
      // The sheave is required, while realtimeHook may be null for non-realtime use.
      if (craneSheave == null)
      {
        throw new ArgumentNullException();
      }

      this.CraneSheave = craneSheave;
      this.RealtimeHook = realtimeHook;
    }

    public CraneSheave CraneSheave { get; private set; }

    public RealtimeHook RealtimeHook { get; private set; }
  }
}
