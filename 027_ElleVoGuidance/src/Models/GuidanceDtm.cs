/*
 * Holds the one DTM guidance object, created on first access to Instance under a top-level
 * category named DTM. The private constructors mean no other instance can be created.
 */
using ElleVo.Common.Interfaces;
using System;
using ElleVo.Common.Helpers;

namespace ElleVo.Guidance.Models
{
  public class GuidanceDtm : GuidanceObject, IGuidanceDtm
  {
    private static readonly Lazy<GuidanceDtm> Lazy =
      new Lazy<GuidanceDtm>(() => new GuidanceDtm("DTM"));

    public static GuidanceDtm Instance { get { return Lazy.Value; } }

    private GuidanceDtm(IUniqueName item)
      : base(item)
    {
      IsSelectable = true;
    }

    private GuidanceDtm(string topLevelCategory)
      : this(new UniqueCategory(topLevelCategory))
    {
    }
  }
}
